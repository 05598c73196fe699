/*
 * Callback type that receives a snapshot of a gamepad state.
 */
using Microsoft.Xna.Framework.Input;

namespace LootGrinder.Logic.Input
{
    public delegate void GamePadEvent(GamePadState gamePadState);
}
