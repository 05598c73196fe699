/*
 * Holds a monster actor's battle stats, copied from its Monster definition at construction and
 * kept as current and max pairs for hit and magic points. Write and Read serialize the fields in
 * one fixed order and width, so the two must stay in step. ChangeHitPoints and ChangeMagicPoints
 * apply a signed delta and clamp the result to the range 0 to max. A hit-point change also wakes a
 * sleeping owner and queues a MonsterDeadEvent on the first drop to zero.
 */
using System.IO;


using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Spells;
using LootGrinder.Logic.Monsters;
using LootGrinder.Logic.Events;

namespace LootGrinder.Logic.ClassComponents
{
    public class AttributesMonsterComponent : ClassComponent
    {
        #region Properties

        public override ComponentType ComponentType
        {
            get { return ComponentType.ATTRIBUTES_MONSTER; }
        }

        public short CurrentHitPoints { get; set; }
        public short MaxHitPoints { get; set; }
        public short CurrentMagicPoints { get; set; }
        public short MaxMagicPoints { get; set; }

        public int Speed { get; set; }
        public short Attack { get; set; }
        public short AttackMultiplier { get; set; }
        public byte ToEvade { get; set; }

        public short Defense { get; set; }

        public short MagicPower { get; set; }
        public short MagicMultiplier { get; set; }
        public byte ToEvadeMagic { get; set; }

        public short MagicDefense { get; set; }

        public bool IsDead { get { return CurrentHitPoints <= 0; } }

        #endregion

        #region Constructors
        public AttributesMonsterComponent(Actor owner, Monster monster)
            : base(owner)
        {
            this.CurrentHitPoints = monster.HitPoints;
            this.MaxHitPoints = monster.HitPoints;

            this.CurrentMagicPoints = monster.MagicPoints;
            this.MaxMagicPoints = monster.MagicPoints;

            this.Speed = monster.Speed;

            this.Attack = monster.Attack;
            this.AttackMultiplier = monster.AttackMultiplier;
            this.ToEvade = monster.ToEvade;

            this.Defense = monster.Defense;

            this.MagicPower = monster.MagicPower;
            this.MagicMultiplier = monster.MagicMultiplier;
            this.ToEvadeMagic = monster.ToEvadeMagic;

            this.MagicDefense = monster.MagicDefense;
        }
        #endregion

        #region Methods
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        { 
        }
        #endregion

        /// <summary>
        /// Each field is written at its declared width: Int16 for shorts, Int32 for Speed, and one
        /// byte each for ToEvade and ToEvadeMagic. Read must mirror this exact order, or every
        /// later field shifts.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write(CurrentHitPoints);
            writer.Write(MaxHitPoints);

            writer.Write(CurrentMagicPoints);
            writer.Write(MaxMagicPoints);

            writer.Write(Speed);

            writer.Write(Attack);
            writer.Write(AttackMultiplier);
            writer.Write(ToEvade);

            writer.Write(Defense);

            writer.Write(MagicPower);
            writer.Write(MagicMultiplier);
            writer.Write(ToEvadeMagic);

            writer.Write(MagicDefense);
        }

        public void Read(BinaryReader reader)
        {
            CurrentHitPoints = reader.ReadInt16();
            MaxHitPoints = reader.ReadInt16();

            CurrentMagicPoints = reader.ReadInt16();
            MaxMagicPoints = reader.ReadInt16();

            Speed = reader.ReadInt32();

            Attack = reader.ReadInt16();
            AttackMultiplier = reader.ReadInt16();
            ToEvade = reader.ReadByte();

            Defense = reader.ReadInt16();

            MagicPower = reader.ReadInt16();
            MagicMultiplier = reader.ReadInt16();
            ToEvadeMagic = reader.ReadByte();

            MagicDefense = reader.ReadInt16();
        }

        /// <summary>
        /// wasDead is captured before the change, so a MonsterDeadEvent is queued only when the
        /// monster goes from alive to dead; a further hit on a monster already at 0 HP queues
        /// nothing.
        /// </summary>
        public void ChangeHitPoints(short delta)
        {
            bool wasDead = (CurrentHitPoints <= 0);

            CurrentHitPoints += delta;

            // Any delta of zero or less, not only real damage, removes sleep and resets the
            // owner's ATB gauge.
            if(delta <= 0 && owner.GetStatus().HasSleep)
            {
                owner.GetStatus().RemoveStatus(StatusType.SLEEP);
                owner.GetATB().Reset();
            }

            // For example, at 5 HP a delta of -8 gives -3, which is clamped to 0 and fires the
            // death event; healing 20 at 90 of 100 gives 110, which is clamped to 100.
            if (CurrentHitPoints <= 0)
            {
                CurrentHitPoints = 0;
                if (!wasDead)
                    EventManager.Instance.QueueEvent(new MonsterDeadEvent(owner as MonsterActor));
            }
            else if (CurrentHitPoints > MaxHitPoints)
            {
                CurrentHitPoints = MaxHitPoints;
            }
        }

        /// <summary>
        /// Unlike hit points, a magic change has no status or event side effects and is only
        /// clamped; for example, 3 MP with a delta of -5 ends at 0.
        /// </summary>
        public void ChangeMagicPoints(short delta)
        {
            CurrentMagicPoints += delta;

            if (CurrentMagicPoints < 0)
                CurrentMagicPoints = 0;
            else if(CurrentMagicPoints > MaxMagicPoints)
            {
                CurrentMagicPoints = MaxMagicPoints;
            }
        }
    }
}
