using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace LootGrinder.Logic.Input
{
    public sealed class InputManager 
    {
        #region Static Stuff
        private static readonly InputManager instance = new InputManager();

        public static InputManager Instance
        {
            get { return instance; }
        }
        #endregion

        #region Event Subsription
        // The user of the library will be allowed to subscribe to this event and react to the data polled by the library.
        public event GamePadEvent OnGamePadEvent;
        #endregion

        #region Class Fields
        private PlayerIndex? controllingPlayer; // This stores the input from the controlling player.
        #endregion

        #region Properties
        /// <summary>
        /// Reading this before any player has claimed control throws, so check
        /// IsControllingPlayerSet first.
        /// </summary>
        public PlayerIndex ControllingPlayer { get => controllingPlayer.Value; }
        public bool IsControllingPlayerSet => controllingPlayer.HasValue; // Is there a player using a controller?
        #endregion

        #region Contructor
        private InputManager() { }
        #endregion

        #region Public Methods
        public void Initialize()
        {
        }

        public void Update(GameTime gameTime)
        {
            // If no player has taken control yet.
            if (!controllingPlayer.HasValue)
            {
                // We poll each player's input.
                for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
                {
                    GamePadState state = GamePad.GetState(playerIndex);
                    // Any nonzero left stick deflection claims control; triggers, shoulder buttons
                    // and the right stick do not.
                    if (state.Buttons.Start != ButtonState.Released || 
                        state.Buttons.A != ButtonState.Released ||
                        state.Buttons.B != ButtonState.Released ||
                        state.Buttons.X != ButtonState.Released ||
                        state.Buttons.Y != ButtonState.Released ||
                        state.DPad.Up != ButtonState.Released ||
                        state.DPad.Down != ButtonState.Released ||
                        state.DPad.Left != ButtonState.Released ||
                        state.DPad.Right != ButtonState.Released ||
                        state.ThumbSticks.Left.X != 0 ||
                        state.ThumbSticks.Left.Y != 0) // If a player is pressing a button or touching a thumbstick,
                    {
                        // then that player is controlling the game.
                        controllingPlayer = playerIndex;
                        // With no subscribers the event is null, so invoking it unchecked would
                        // throw.
                        if(OnGamePadEvent != null)
                        {
                            // The frame that claims control already forwards that player's state
                            // to subscribers.
                            OnGamePadEvent(state);
                        }
                        // Players are polled from One to Four, so if several press in the same
                        // frame the lowest index takes control.
                        break;
                    }
                }

                // If no player pressed anything, we return.
                if (!controllingPlayer.HasValue) return;
            }
            else
            {
                GamePadState state = GamePad.GetState(controllingPlayer.Value);
                if (!state.IsConnected && Battles.BattleManager.Instance.Enabled)
                {
                    // The battle is paused when the controlling gamepad disconnects.
                    if(Graphics.UI.UIManager.Instance.CurrentScreen is Graphics.UI.Screens.BattleScreen)
                    {
                        (Graphics.UI.UIManager.Instance.CurrentScreen as Graphics.UI.Screens.BattleScreen).PauseGame();
                    }
                    
                    // While the controlling pad is disconnected during a battle, subscribers get
                    // no state. The controlling player is never cleared, so no other pad can take
                    // over.
                    return;
                }
                if (OnGamePadEvent != null)
                {
                    OnGamePadEvent(state);
                }
            }
        }
        #endregion
    }

}
