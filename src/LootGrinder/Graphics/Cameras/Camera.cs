using Microsoft.Xna.Framework;

namespace LootGrinder.Graphics.Cameras
{
    /// <summary>
    /// This is a singleton object that holds the 2D view of the scene. Nothing moves it: it stays at the origin.
    /// <para>
    /// Access in the project should be done via the Instance property:
    /// Camera.Instance.XXXX (Method call)
    /// </para>
    /// </summary>
    public sealed class Camera
    {
        public Vector2 Position;

        public Matrix Transform { get; private set; }

        public static Camera Instance
        {
            get
            {
                return instance;
            }
        }

        public void Initialize()
        {
            Position = Vector2.Zero;
            Transform = Matrix.Identity;
        }

        public void Update(GameTime gameTime)
        {
            Transform = Matrix.CreateTranslation(-Position.X, -Position.Y, 0);
        }

        #region Instance
        private static readonly Camera instance = new Camera();
        #endregion
    }
}
