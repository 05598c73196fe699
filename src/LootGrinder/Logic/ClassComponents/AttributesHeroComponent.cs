/*
 * Holds a hero's four base stats, three layers of bonuses, and the hit and magic point pools, and
 * gets each effective value by adding the layers together. The constructor sets the maximum points
 * from the level's base tables, scaled by vitality or magic, then fills both pools to the
 * effective maximum. ChangeHitPoints and ChangeMagicPoints keep the pools between zero and the
 * effective maximum. The hit point path also wakes a sleeping hero on damage and queues a death
 * event when points first reach zero. Write and Read store every field as a 16-bit value in one
 * matching order.
 */
using Microsoft.Xna.Framework;
using LootGrinder.Logic.Actors;
using LootGrinder.Logic.Jobs;
using LootGrinder.Logic.Items;
using LootGrinder.Logic.Spells;
using static LootGrinder.Logic.Items.Weapon;

namespace LootGrinder.Logic.ClassComponents
{
    public class AttributesHeroComponent : ClassComponent
    {
        public override ComponentType ComponentType
        {
            get { return ComponentType.ATTRIBUTES_HERO; }
        }

        // Stats
        private short Agility { get; set; }
        private short Strength { get; set; }
        private short Vitality { get; set; }
        private short Magic { get; set; }

        public short AgilityJobBonus { get; set; }
        public short StrengthJobBonus { get; set; }
        public short VitalityJobBonus { get; set; }
        public short MagicJobBonus { get; set; }

        public short AgilityAbilityBonus { get; set; }
        public short StrengthAbilityBonus { get; set; }
        public short VitalityAbilityBonus { get; set; }
        public short MagicAbilityBonus { get; set; }

        public short AgilityEquipBonus { get; set; }
        public short StrengthEquipBonus { get; set; }
        public short VitalityEquipBonus { get; set; }
        public short MagicEquipBonus { get; set; }

        /// <summary>
        /// The sums are computed as int and cast back to short, so totals outside the short range
        /// wrap around.
        /// </summary>
        public short EffectiveAgility { get { return (short)(Agility + AgilityJobBonus + AgilityAbilityBonus + AgilityEquipBonus); } }
        public short EffectiveStrength { get { return (short)(Strength + StrengthJobBonus + StrengthAbilityBonus + StrengthEquipBonus); } }
        public short EffectiveVitality { get { return (short)(Vitality + VitalityJobBonus + VitalityAbilityBonus + VitalityEquipBonus); } }
        public short EffectiveMagic { get { return (short)(Magic + MagicJobBonus + MagicAbilityBonus + MagicEquipBonus); } }

        // Stat scalars
        public short MaxHitPoints { get; set; }
        public short MaxMagicPoints { get; set; }
        public short MaxHitBonusScalar { get; set; }
        public short MaxMagicBonusScalar { get; set; }
        /// <summary>
        /// The scalar is a percentage: 200 base points with a scalar of 25 give 200 + 50 = 250, and
        /// the cast drops any fractional part.
        /// </summary>
        public short EffectiveMaxHitPoints { get { return (short) (MaxHitPoints + (MaxHitPoints * (((float) MaxHitBonusScalar) / 100.0f))); } }
        public short EffectiveMaxMagicPoints { get { return (short) (MaxMagicPoints + (MaxMagicPoints * (((float) MaxMagicBonusScalar) / 100.0f))); } }

        public short CurrentHitPoints { get; set; }
        public short CurrentMagicPoints { get; set; }

        // properties
        public bool IsWounded
        {
            // Wounded means at or below 20 percent of the effective maximum while still alive;
            // with a maximum of 250 that is 50 points or fewer.
            get { return CurrentHitPoints <= (EffectiveMaxHitPoints * .2f) && !IsDead; }
        }

        public bool IsDead
        {
            get { return CurrentHitPoints <= 0; }
        }

        public AttributesHeroComponent(Actor owner, short agility, short strength, short vitality, short magic)
            : base(owner)
        {
            Agility     = agility;
            Strength    = strength;
            Vitality    = vitality;
            Magic       = magic;

            // All bonuses are still zero here, so effective vitality equals the base value.
            // Vitality 32 doubles the level's base HP, so 100 becomes 100 * 64 / 32 = 200. The
            // owner's level indexes the tables directly, so it must be within their range.
            MaxHitPoints    = (short)((ExperienceCalculator.BaseHP[this.owner.Level] * (EffectiveVitality + 32)) / 32);
            CurrentHitPoints = EffectiveMaxHitPoints;

            MaxMagicPoints      = (short)((ExperienceCalculator.BaseMP[this.owner.Level] * (EffectiveMagic + 32)) / 32);
            CurrentMagicPoints  = EffectiveMaxMagicPoints;
        }

        public override void Update(GameTime gameTime)
        {
        }

        public void Write(System.IO.BinaryWriter writer)
        {
            writer.Write(Agility);
            writer.Write(Strength);
            // In every group, magic is written before vitality; Read follows the same order, and
            // the two methods must change together or the values get swapped.
            writer.Write(Magic);
            writer.Write(Vitality);

            writer.Write(AgilityJobBonus);
            writer.Write(StrengthJobBonus);
            writer.Write(MagicJobBonus);
            writer.Write(VitalityJobBonus);

            writer.Write(AgilityAbilityBonus);
            writer.Write(StrengthAbilityBonus);
            writer.Write(MagicAbilityBonus);
            writer.Write(VitalityAbilityBonus);

            writer.Write(AgilityEquipBonus);
            writer.Write(StrengthEquipBonus);
            writer.Write(MagicEquipBonus);
            writer.Write(VitalityEquipBonus);

            writer.Write(MaxHitPoints);
            writer.Write(MaxMagicPoints);
            writer.Write(MaxHitBonusScalar);
            writer.Write(MaxMagicBonusScalar);

            writer.Write(CurrentHitPoints);
            writer.Write(CurrentMagicPoints);
        }

        public void Read(System.IO.BinaryReader reader)
        {
            Agility     = reader.ReadInt16();
            Strength    = reader.ReadInt16();
            Magic       = reader.ReadInt16();
            Vitality    = reader.ReadInt16();

            AgilityJobBonus     = reader.ReadInt16();
            StrengthJobBonus    = reader.ReadInt16();
            MagicJobBonus       = reader.ReadInt16();
            VitalityJobBonus    = reader.ReadInt16();

            AgilityAbilityBonus     = reader.ReadInt16();
            StrengthAbilityBonus    = reader.ReadInt16();
            MagicAbilityBonus       = reader.ReadInt16();
            VitalityAbilityBonus    = reader.ReadInt16();

            AgilityEquipBonus     = reader.ReadInt16();
            StrengthEquipBonus    = reader.ReadInt16();
            MagicEquipBonus       = reader.ReadInt16();
            VitalityEquipBonus    = reader.ReadInt16();

            MaxHitPoints        = reader.ReadInt16();
            MaxMagicPoints      = reader.ReadInt16();
            MaxHitBonusScalar   = reader.ReadInt16();
            MaxMagicBonusScalar = reader.ReadInt16();

            CurrentHitPoints    = reader.ReadInt16();
            CurrentMagicPoints  = reader.ReadInt16();
        }

        public void ChangeHitPoints(short delta)
        {
            // Recorded before the change so the death event is queued only when a living hero
            // falls, not when a fallen hero takes more damage.
            bool wasDead = CurrentHitPoints <= 0;
            CurrentHitPoints += delta;

            // wake up
            if (delta <= 0 && owner.GetStatus().HasSleep)
            {
                owner.GetStatus().RemoveStatus(StatusType.SLEEP);
                owner.GetSprite().PlayAnimation(new LootGrinder.Graphics.Animations.Animation(LootGrinder.Graphics.Animations.AnimationType.NORMAL, new LootGrinder.Graphics.Animations.Animation.AnimationHelper()));
                (owner as HeroActor).SetIdleAnimation();
            }

            if (CurrentHitPoints <= 0)
            {
                CurrentHitPoints = 0;
                if (!wasDead)
                    LootGrinder.Logic.Events.EventManager.Instance.QueueEvent(new LootGrinder.Logic.Events.HeroDeadEvent(this.owner as HeroActor));
            }
            else if (CurrentHitPoints > EffectiveMaxHitPoints)
                CurrentHitPoints = EffectiveMaxHitPoints;
        }

        public void ChangeMagicPoints(short delta)
        {
            // Clamped the same way as hit points, but without sleep or death handling.
            CurrentMagicPoints += delta;

            if (CurrentMagicPoints < 0)
                CurrentMagicPoints = 0;
            else if (CurrentMagicPoints > EffectiveMaxMagicPoints)
                CurrentMagicPoints = EffectiveMaxMagicPoints;
        }
    }
}
