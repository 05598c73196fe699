/*
 * Lists screen kinds, BATTLE first at 0 and CODE last at 10.
 */
namespace LootGrinder.Graphics.UI
{
    public enum ScreenType
    {
        BATTLE = 0,
        GAMEOVER,
        LOADING,
        MAIN,
        NEWGAME,
        LOADGAME,
        TITLE,
        ERROR,
        CREDITS,
        STRETCH,
        CODE,
    }
}
