/*
 * Serves as the abstract base for every battle participant, storing its behaviour as components in
 * a dictionary keyed by ComponentType, so each actor holds at most one component per type.
 * Subclasses install components through the protected Set methods, and callers fetch them through
 * the Get methods, which return null when the type is absent. Update and Dispose fan out to every
 * installed component. Drawing and entering or leaving the world are left to subclasses.
 */
using System.Collections.Generic;
using LootGrinder.Logic.ClassComponents;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LootGrinder.Logic.Monsters;

namespace LootGrinder.Logic.Actors {

    public abstract class Actor {
        
        /// <summary>
        /// Assigned in the constructor; SetActorID is the only public way to change it afterwards.
        /// </summary>
        protected ushort actorID;
        protected ActorType actorType;
        
        /// <summary>
        /// Keyed by component type, so installing a second component of the same type overwrites
        /// the first rather than adding another entry.
        /// </summary>
        private Dictionary<ComponentType, ClassComponent> components;

        public Actor(ushort ID, ActorType type) {
            this.actorID = ID;
            this.actorType = type;
            components = new Dictionary<ComponentType, ClassComponent>();
            // A new actor starts live; Dispose sets this flag after tearing down its components.
            Disposed = false;
        }

        /// <summary>
        /// Disposes each installed component before raising the Disposed flag. The components stay
        /// in the dictionary, so the getters still return them afterwards.
        /// </summary>
        public virtual void Dispose() {
            foreach (ClassComponent component in components.Values) {
                component.Dispose();
            }

            Disposed = true;
        }

        public void SetActorID(ushort newId) {
            this.actorID = newId;
        }

        /// <summary>
        /// Forwards the frame time to every component in the dictionary's enumeration order; an
        /// actor with no components does nothing here.
        /// </summary>
        public virtual void Update(GameTime gameTime) {
            foreach (ClassComponent component in components.Values) {
                component.Update(gameTime);
            }
        }

        public ushort ActorID {
            get { return actorID; }
        }

        public ActorType ActorType {
            get { return actorType; }
        }

        public string Name { get; set; }
        public byte Level { get; set; }

        public bool Disposed { get; set; }

        /// <summary>
        /// Exposes the live dictionary rather than a copy, so entries added or removed through it
        /// bypass the typed Set methods.
        /// </summary>
        public Dictionary<ComponentType, ClassComponent> Components {
            get { return components; }
        }

        /// <summary>
        /// Lets each subclass run its own setup and teardown when entering or leaving play;
        /// MonsterActor uses AddToWorld to apply start-of-battle statuses.
        /// </summary>
        public abstract void AddToWorld();

        public abstract void RemoveFromWorld();

        /// <summary>
        /// The overload without a position is expected to find one itself, as MonsterActor does
        /// from its position component. The other overload draws at an explicit position.
        /// </summary>
        public abstract void Draw(GameTime gameTime, SpriteBatch spriteBatch, float layerDepth);

        public abstract void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, float layerDepth);

        #region Component Getters

        /// <summary>
        /// Each getter checks the key first, so a missing component yields null instead of a
        /// KeyNotFoundException. The as cast also yields null if the stored component is not of the
        /// expected class.
        /// </summary>
        public ActionComponent GetAction() {
            if (components.ContainsKey(ComponentType.ACTION)) {
                return components[ComponentType.ACTION] as ActionComponent;
            } else {
                return null;
            }
        }

        public ATBComponent GetATB() {
            if (components.ContainsKey(ComponentType.ATB)) {
                return components[ComponentType.ATB] as ATBComponent;
            } else {
                return null;
            }
        }

        public AttributesHeroComponent GetAttributeHero() {
            if (components.ContainsKey(ComponentType.ATTRIBUTES_HERO)) {
                return components[ComponentType.ATTRIBUTES_HERO] as AttributesHeroComponent;
            } else {
                return null;
            }
        }

        public AttributesMonsterComponent GetAttributeMonster() {
            if (components.ContainsKey(ComponentType.ATTRIBUTES_MONSTER)) {
                return components[ComponentType.ATTRIBUTES_MONSTER] as AttributesMonsterComponent;
            } else {
                return null;
            }
        }

        public BoundingComponent GetBounding() {
            if (components.ContainsKey(ComponentType.BOUNDING)) {
                return components[ComponentType.BOUNDING] as BoundingComponent;
            } else {
                return null;
            }
        }

        public EquipmentComponent GetEquipment() {
            if (components.ContainsKey(ComponentType.EQUIPMENT)) {
                return components[ComponentType.EQUIPMENT] as EquipmentComponent;
            } else {
                return null;
            }
        }

        public PositionComponent GetPosition() {
            if (components.ContainsKey(ComponentType.POSITION)) {
                return components[ComponentType.POSITION] as PositionComponent;
            } else {
                return null;
            }
        }

        public SpriteComponent GetSprite() {
            if (components.ContainsKey(ComponentType.SPRITE)) {
                return components[ComponentType.SPRITE] as SpriteComponent;
            } else {
                return null;
            }
        }

        public StatusComponent GetStatus() {
            if (components.ContainsKey(ComponentType.STATUS)) {
                return components[ComponentType.STATUS] as StatusComponent;
            } else {
                return null;
            }
        }

        #endregion

        #region Component Setters

        /// <summary>
        /// Each setter builds a component owned by this actor and stores it under its type,
        /// replacing any earlier one. It returns the component so the subclass can configure it
        /// further.
        /// </summary>
        protected ActionComponent SetAction() {
            ActionComponent component = new ActionComponent(this);
            components[ComponentType.ACTION] = component;
            return component;
        }

        protected ATBComponent SetATB() {
            ATBComponent component = new ATBComponent(this);
            components[ComponentType.ATB] = component;
            return component;
        }

        /// <summary>
        /// The four attribute values go straight to the hero attribute component's constructor.
        /// </summary>
        protected AttributesHeroComponent SetAttributeHero(short agility, short strength, short vitality, short magic) {
            AttributesHeroComponent component = new AttributesHeroComponent(this, agility, strength, vitality, magic);
            components[ComponentType.ATTRIBUTES_HERO] = component;
            return component;
        }

        protected AttributesMonsterComponent SetAttributeMonster(Monster monster) {
            AttributesMonsterComponent component = new AttributesMonsterComponent(this, monster);
            components[ComponentType.ATTRIBUTES_MONSTER] = component;
            return component;
        }

        /// <summary>
        /// The dimension is handed to the bounding component; MonsterActor passes its texture
        /// frame's width and height here.
        /// </summary>
        protected BoundingComponent SetBounding(Point dimension) {
            BoundingComponent component = new BoundingComponent(this, dimension);
            components[ComponentType.BOUNDING] = component;
            return component;
        }

        protected EquipmentComponent SetEquipment() {
            EquipmentComponent component = new EquipmentComponent(this);
            components[ComponentType.EQUIPMENT] = component;
            return component;
        }

        protected PositionComponent SetPosition(Vector2 pos) {
            PositionComponent component = new PositionComponent(this, pos);
            components[ComponentType.POSITION] = component;
            return component;
        }

        protected SpriteComponent SetSprite(string asset, Point frameSize) {
            SpriteComponent component = new SpriteComponent(this, asset, frameSize);
            components[ComponentType.SPRITE] = component;
            return component;
        }

        protected StatusComponent SetStatus() {
            StatusComponent component = new StatusComponent(this);
            components[ComponentType.STATUS] = component;
            return component;
        }

        #endregion
    }
}
