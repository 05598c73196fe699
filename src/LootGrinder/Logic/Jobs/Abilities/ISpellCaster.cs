/*
 * Exposes the attack category a caster's spell uses and the particle effect shown when casting.
 */
using LootGrinder.Logic.Actors;
using LootGrinder.Graphics.Effects;
using static LootGrinder.Logic.Items.Weapon;

namespace LootGrinder.Logic.Jobs.Abilities
{
    public interface ISpellCaster
    {
        AttackCategory CastType { get; }
        ParticleType OnCastParticleType { get; }
    }
}
