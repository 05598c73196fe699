using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using LootGrinder.Utility;

namespace LootGrinder.Graphics.Effects
{
    /// <summary>
    /// One point of an effect trail: where it sits and when, measured from the start of the effect,
    /// it appears.
    /// </summary>
    public class EffectPoint
    {
        public Vector3 Position;
        public int Time; //The time from the start of the effect when this point should be created.

        public EffectPoint()
        {
        }
    }

    /// <summary>
    /// The points of one effect. It is a plain List and adds no members of its own.
    /// </summary>
    public class EffectTrail
        : List<EffectPoint>
    {
        public EffectTrail()
            : base()
        {
        }
    }
}
