namespace LootGrinder.Graphics.Animations
{
    public enum AnimationType
    {
        [ContentVariableAttribute("Normal", typeof(Animations.BaseFramesHelper))]
        NORMAL = 0,
        [ContentVariableAttribute("Ready", typeof(Animations.BaseFramesHelper))]
        READY,
        [ContentVariableAttribute("MagicReady", typeof(Animations.BaseFramesHelper))]
        MAGIC_READY,
        [ContentVariableAttribute("CastUse", typeof(Animations.BaseFramesHelper))]
        CAST_USE,
        [ContentVariableAttribute("MoveForward", typeof(Animations.BaseFramesHelper))]
        MOVE_FORWARD,
        [ContentVariableAttribute("MoveBackward", typeof(Animations.BaseFramesHelper))]
        MOVE_BACKWARD,
        [ContentVariableAttribute("Victory", typeof(Animations.BaseFramesHelper))]
        VICTORY,
        [ContentVariableAttribute("AttackSwingRight", typeof(Animations.BaseFramesHelper))]
        ATTACK_SWING_RIGHT,
        [ContentVariableAttribute("AttackSwingLeft", typeof(Animations.BaseFramesHelper))]
        ATTACK_SWING_LEFT,
        [ContentVariableAttribute("AttackThrust", typeof(Animations.BaseFramesHelper))]
        ATTACK_THRUST,
        [ContentVariableAttribute("AttackJab", typeof(Animations.BaseFramesHelper))]
        ATTACK_JAB,
        [ContentVariableAttribute("AttackPunchRight", typeof(Animations.BaseFramesHelper))]
        ATTACK_PUNCH_RIGHT,
        [ContentVariableAttribute("AttackPunchLeft", typeof(Animations.BaseFramesHelper))]
        ATTACK_PUNCH_LEFT,
        [ContentVariableAttribute("BlockShield", typeof(Animations.BaseFramesHelper))]
        BLOCK_SHIELD,
        [ContentVariableAttribute("BlockWeapon", typeof(Animations.BaseFramesHelper))]
        BLOCK_WEAPON,
        [ContentVariableAttribute("Hurt", typeof(Animations.BaseFramesHelper))]
        HURT,
        [ContentVariableAttribute("Defend", typeof(Animations.BaseFramesHelper))]
        DEFEND,
        [ContentVariableAttribute("Run", typeof(Animations.BaseFramesHelper))]
        RUN,
        [ContentVariableAttribute("RunAway", typeof(Animations.BaseFramesHelper))]
        RUN_AWAY,
        [ContentVariableAttribute("Steal", typeof(Animations.BaseFramesHelper))]
        STEAL,
        [ContentVariableAttribute("Wounded", typeof(Animations.BaseFramesHelper))]
        WOUNDED,
        [ContentVariableAttribute("Dead", typeof(Animations.BaseFramesHelper))]
        DEAD,
        [ContentVariableAttribute("MonsterFlash", typeof(Animations.Effects.MonsterFlashHelper))]
        MONSTER_FLASH,
        [ContentVariableAttribute("MonsterDeath", typeof(Animations.Effects.MonsterDeathHelper))]
        MONSTER_DEATH,
        END
    }
}
