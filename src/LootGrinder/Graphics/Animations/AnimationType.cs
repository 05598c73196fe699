/*
 * Names every animation an actor can play, numbered from 0 in declaration order. Each member
 * except END carries a ContentVariableAttribute that pairs a name string with a type. Most members
 * name Animation.AnimationHelper, and the two monster members name effect types instead.
 */
namespace LootGrinder.Graphics.Animations
{
    public enum AnimationType
    {
        /// <summary>
        /// The attribute string is the member name in PascalCase without underscores, so NORMAL
        /// pairs with Normal and MAGIC_READY with MagicReady.
        /// </summary>
        [ContentVariableAttribute("Normal", typeof(Animation.AnimationHelper))]
        NORMAL = 0,
        [ContentVariableAttribute("Ready", typeof(Animation.AnimationHelper))]
        READY,
        [ContentVariableAttribute("MagicReady", typeof(Animation.AnimationHelper))]
        MAGIC_READY,
        [ContentVariableAttribute("CastUse", typeof(Animation.AnimationHelper))]
        CAST_USE,
        [ContentVariableAttribute("MoveForward", typeof(Animation.AnimationHelper))]
        MOVE_FORWARD,
        [ContentVariableAttribute("MoveBackward", typeof(Animation.AnimationHelper))]
        MOVE_BACKWARD,
        [ContentVariableAttribute("Victory", typeof(Animation.AnimationHelper))]
        VICTORY,
        [ContentVariableAttribute("AttackSwingRight", typeof(Animation.AnimationHelper))]
        ATTACK_SWING_RIGHT,
        [ContentVariableAttribute("AttackSwingLeft", typeof(Animation.AnimationHelper))]
        ATTACK_SWING_LEFT,
        [ContentVariableAttribute("AttackThrust", typeof(Animation.AnimationHelper))]
        ATTACK_THRUST,
        [ContentVariableAttribute("AttackJab", typeof(Animation.AnimationHelper))]
        ATTACK_JAB,
        [ContentVariableAttribute("AttackPunchRight", typeof(Animation.AnimationHelper))]
        ATTACK_PUNCH_RIGHT,
        [ContentVariableAttribute("AttackPunchLeft", typeof(Animation.AnimationHelper))]
        ATTACK_PUNCH_LEFT,
        [ContentVariableAttribute("BlockShield", typeof(Animation.AnimationHelper))]
        BLOCK_SHIELD,
        [ContentVariableAttribute("BlockWeapon", typeof(Animation.AnimationHelper))]
        BLOCK_WEAPON,
        [ContentVariableAttribute("Hurt", typeof(Animation.AnimationHelper))]
        HURT,
        [ContentVariableAttribute("Defend", typeof(Animation.AnimationHelper))]
        DEFEND,
        [ContentVariableAttribute("Run", typeof(Animation.AnimationHelper))]
        RUN,
        [ContentVariableAttribute("RunAway", typeof(Animation.AnimationHelper))]
        RUN_AWAY,
        [ContentVariableAttribute("Steal", typeof(Animation.AnimationHelper))]
        STEAL,
        [ContentVariableAttribute("Wounded", typeof(Animation.AnimationHelper))]
        WOUNDED,
        [ContentVariableAttribute("Dead", typeof(Animation.AnimationHelper))]
        DEAD,
        /// <summary>
        /// MONSTER_FLASH (22) and MONSTER_DEATH (23) are the only members whose attribute names a
        /// type from Effects instead of Animation.AnimationHelper.
        /// </summary>
        [ContentVariableAttribute("MonsterFlash", typeof(Effects.FlashAnimationEffect))]
        MONSTER_FLASH,
        [ContentVariableAttribute("MonsterDeath", typeof(Effects.MonsterDeathEffect))]
        MONSTER_DEATH,
        /// <summary>
        /// END takes the value 24, one past MONSTER_DEATH and equal to the number of real members.
        /// Inserting a member above renumbers every later member, END included.
        /// </summary>
        END
    }
}
