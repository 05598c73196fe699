using LootGrinder.Logic.Actors;

namespace LootGrinder.Logic.ClassComponents
{
    public abstract class ClassComponent
    {
        // Fields
        protected Actor owner;

        
        // Properties
        public Actor Owner
        {
            get { return owner; }
        }

        public abstract ComponentType ComponentType
        {
            get;
        }


        // Methods
        /// <summary>
        /// Constructor to setup the component.
        /// </summary>
        /// <param name="owner"></param>
        public ClassComponent(Actor owner)
        {
            this.owner = owner;
        }


        /// <summary>
        /// Disposes the component. Clears its owner and returns it to its
        /// respective object pool.
        /// </summary>
        public virtual void Dispose()
        {
            owner = null;
        }


        public abstract void Update(Microsoft.Xna.Framework.GameTime gameTime);
    }
}
