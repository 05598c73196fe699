/*
 * Supplies one shared set of four vertices that covers the whole screen in clip space, built once
 * when the class is first used.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LootGrinder.Utility
{
    /// <summary>
    /// A helper class with useful graphics methods/creations.
    /// </summary>
    public static class UtilityGraphic
    {
        /// <summary>
        /// Corners go top-left, top-right, bottom-left, bottom-right, with x and y from -1 to 1, an
        /// order that draws as a two-triangle strip. Texture v is 1 at the top and 0 at the bottom.
        /// </summary>
        private static VertexPositionTexture[] SetUpFullscreenVertices()
        {
            VertexPositionTexture[] vertices = new VertexPositionTexture[4];
            vertices[0] = new VertexPositionTexture(new Vector3(-1, 1, 0), new Vector2(0, 1));
            vertices[1] = new VertexPositionTexture(new Vector3(1, 1, 0), new Vector2(1, 1));
            vertices[2] = new VertexPositionTexture(new Vector3(-1, -1, 0), new Vector2(0, 0));
            vertices[3] = new VertexPositionTexture(new Vector3(1, -1, 0), new Vector2(1, 0));
            return vertices;
        }

        private static VertexPositionTexture[] fullScreenVertices = SetUpFullscreenVertices();

        public static VertexPositionTexture[] FullScreenVertices
        {
            // Returns the same array each time, so writing into it changes it for every caller.
            get { return fullScreenVertices; }
        }
    }
}
