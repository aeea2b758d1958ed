/*
 * Defines the player's input as an InControl action set and builds a copy with default gamepad and
 * keyboard bindings. The constructor creates each named action, then combines the four direction
 * actions into a two-axis Move. CreateWithDefaultBindings binds every action to gamepad controls
 * and keys and sets how interactive rebinding behaves. Several physical inputs are shared between
 * gameplay and menu actions, such as Return for Melee and Confirm, or Action1 for Jump and
 * Confirm.
 */
using InControl;


namespace MoreMountains.CorgiEngine
{
	public class PlayerActions : PlayerActionSet
	{
		public PlayerAction Confirm;
		public PlayerAction Info;
		public PlayerAction Skip;
		public PlayerAction Abort;
		public PlayerAction Jump;
		public PlayerAction Shoot;
		public PlayerAction Melee;
		public PlayerAction UsePotion;
		public PlayerAction Left;
		public PlayerAction Right;
		public PlayerAction Up;
		public PlayerAction Down;
		public PlayerAction SwitchShot;
		public PlayerAction SwitchSeason;
		public PlayerAction Inventory;
		public PlayerAction SetPotion;
		public PlayerAction Pause;
		public PlayerTwoAxisAction Move;
		public bool m_isShooter = false;

        public PlayerActions( )
        {
            Confirm = CreatePlayerAction( "Confirm" );
            Info = CreatePlayerAction( "Info" );
            Abort = CreatePlayerAction( "Abort" );
            Skip = CreatePlayerAction( "Skip" );
            Jump = CreatePlayerAction( "Jump" );
            Shoot = CreatePlayerAction( "Shoot" );
            Melee = CreatePlayerAction( "Melee" );
            UsePotion = CreatePlayerAction( "UsePotion" );           
            Left = CreatePlayerAction( "Move Left" );
            Right = CreatePlayerAction( "Move Right" );
            Up = CreatePlayerAction( "Move Up" );
            Down = CreatePlayerAction( "Move Down" );
            SwitchShot = CreatePlayerAction( "Switch Shot" );
			SwitchSeason = CreatePlayerAction( "Switch Season" );
            Inventory = CreatePlayerAction("Inventory");
			Pause = CreatePlayerAction("Pause");
			SetPotion = CreatePlayerAction("SetPotion");
            // The four direction actions must already exist at this point, since Move is built
            // from them; they are passed as Left, Right, Down, Up, so Left and Down act as the
            // negative side of each axis.
            Move = CreateTwoAxisPlayerAction( Left, Right, Down, Up );

        }


        /// <summary>
        /// Builds a fresh action set and fills it with default bindings and listen settings, so
        /// each call returns an independent instance.
        /// </summary>
        public static PlayerActions CreateWithDefaultBindings()
        {
            var playerActions = new PlayerActions();

            // Create key bindings for both WASD and cursor keys for that inclusive feel.
            playerActions.Left.AddDefaultBinding( InputControlType.DPadLeft );
            // Each direction is bound to both the D-pad and the left stick, so either one drives
            // the same action and, through it, Move.
            playerActions.Left.AddDefaultBinding( InputControlType.LeftStickLeft );
            playerActions.Right.AddDefaultBinding( InputControlType.DPadRight );
            playerActions.Right.AddDefaultBinding( InputControlType.LeftStickRight );
            playerActions.Up.AddDefaultBinding( InputControlType.DPadUp );
            playerActions.Up.AddDefaultBinding( InputControlType.LeftStickUp );
            playerActions.Down.AddDefaultBinding( InputControlType.DPadDown );
            playerActions.Down.AddDefaultBinding( InputControlType.LeftStickDown );

            // The four face buttons map to Jump, Melee, Shoot and UsePotion in Action1 to Action4
            // order.
            playerActions.Jump.AddDefaultBinding( InputControlType.Action1 );
            playerActions.Melee.AddDefaultBinding( InputControlType.Action2 );
			playerActions.Shoot.AddDefaultBinding( InputControlType.Action3 );
			playerActions.UsePotion.AddDefaultBinding( InputControlType.Action4 );
			playerActions.SwitchShot.AddDefaultBinding( InputControlType.LeftBumper );
			playerActions.SetPotion.AddDefaultBinding( InputControlType.RightBumper );
			// Both triggers switch season, so either hand can use it.
			playerActions.SwitchSeason.AddDefaultBinding(InputControlType.RightTrigger );
			playerActions.SwitchSeason.AddDefaultBinding(InputControlType.LeftTrigger );
			playerActions.Pause.AddDefaultBinding( InputControlType.Start );
            playerActions.Pause.AddDefaultBinding( InputControlType.Options );
            playerActions.Pause.AddDefaultBinding( InputControlType.System );
			playerActions.Pause.AddDefaultBinding( InputControlType.Menu );
			// Escape is a default Pause key, and it is also the key the rebinding filter below
			// refuses to accept.
			playerActions.Pause.AddDefaultBinding( Key.Escape );
			playerActions.Pause.AddDefaultBinding( InputControlType.TouchPadButton );

  
			// Arrow keys and WASD are both bound, so either layout moves the player.
			playerActions.Left.AddDefaultBinding( Key.LeftArrow );
			playerActions.Left.AddDefaultBinding( Key.A );
			playerActions.Right.AddDefaultBinding( Key.RightArrow );
			playerActions.Right.AddDefaultBinding( Key.D );
			playerActions.Up.AddDefaultBinding( Key.W );
			playerActions.Up.AddDefaultBinding( Key.UpArrow );
			playerActions.Down.AddDefaultBinding( Key.DownArrow );
			playerActions.Down.AddDefaultBinding( Key.S );
			playerActions.Jump.AddDefaultBinding( Key.Space );
			playerActions.Jump.AddDefaultBinding( Key.J );
            playerActions.Melee.AddDefaultBinding( Key.Return );
            playerActions.Shoot.AddDefaultBinding( Key.K );
			playerActions.UsePotion.AddDefaultBinding( Key.Backspace );
			playerActions.UsePotion.AddDefaultBinding( Key.O );
            playerActions.SwitchShot.AddDefaultBinding( Key.Q );
			playerActions.SwitchShot.AddDefaultBinding( Key.U );
			playerActions.SetPotion.AddDefaultBinding( Key.I );
			playerActions.SetPotion.AddDefaultBinding( Key.E );
			playerActions.SwitchSeason.AddDefaultBinding(Key.Shift);
            playerActions.SwitchSeason.AddDefaultBinding(Key.L);


			playerActions.Confirm.AddDefaultBinding(Key.Return);
			playerActions.Confirm.AddDefaultBinding(InputControlType.Action1);
			playerActions.Abort.AddDefaultBinding(Key.Backspace);
			playerActions.Abort.AddDefaultBinding(InputControlType.Action2);
			playerActions.Info.AddDefaultBinding(Key.L);
			playerActions.Info.AddDefaultBinding(InputControlType.Action3);
			playerActions.Skip.AddDefaultBinding(Key.I);
			playerActions.Skip.AddDefaultBinding(InputControlType.Action4);

            // Rebinding accepts unknown controllers and keeps at most four bindings per action.
            playerActions.ListenOptions.IncludeUnknownControllers = true;
            playerActions.ListenOptions.MaxAllowedBindings = 4;
            // Pressing Escape while listening for a new binding stops the listen and returns
            // false, so Escape is not added; for example, Escape during a Jump rebind leaves
            // Jump's bindings as they were. Any other input returns true and is accepted.
            playerActions.ListenOptions.OnBindingFound = (action, binding) => {
                if (binding == new KeyBindingSource( Key.Escape ) ) {
                    action.StopListeningForBinding();
                    return false;
                }
                return true;
            };


            // Logs the device name and the binding name each time a binding is accepted during
            // rebinding.
            playerActions.ListenOptions.OnBindingAdded += (action, binding) =>
            {
				UnityEngine.Debug.Log("Binding added... " + binding.DeviceName + ": " + binding.Name );
            };


			// Logs why a binding was rejected during rebinding.
			playerActions.ListenOptions.OnBindingRejected += ( action, binding, reason ) => {
				UnityEngine.Debug.Log("Binding rejected... " + reason );
			};


			return playerActions;
		}
	}
}
