/*
 * Polls one gamepad on each Update and keeps both the previous and the current state, so presses,
 * releases and stick crossings can be told apart. It also caches thumbstick positions and
 * two-level trigger values for the rest of the game. Vibration requests set motor strengths, which
 * each connected Update then lowers and sends to the pad. Update must run once per frame before
 * any queries, because every click check compares the two stored states.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Obvofen.Core.Managers {
	public sealed class InputManager {

		/// <summary>
		/// GamePad's last frame state.
		/// </summary>
		private GamePadState LastPadState;

		/// <summary>
		/// GamePad's current state.
		/// </summary>
		private GamePadState CurrentPadState;

		public Vector2 LeftThumb { get; private set; }
		public Vector2 RightThumb { get; private set; }

		public float LeftTrigger { get; private set; }
		public bool LeftTriggerClicked {
			get {
				var lastPolarised = PolariseFloat(this.LastPadState.Triggers.Left);
				var CurrentPolarised = PolariseFloat(this.CurrentPadState.Triggers.Left);
				// True only on the frame the trigger drops from above 0.5 to 0.5 or below, that
				// is, on release.
				return (lastPolarised != 0 && CurrentPolarised == 0);
			}
		}

		public float RightTrigger { get; private set; }
		public bool RightTriggerClicked {
			get {
				var lastPolarised = PolariseFloat(this.LastPadState.Triggers.Right);
				var CurrentPolarised = PolariseFloat(this.CurrentPadState.Triggers.Right);
				return (lastPolarised != 0 && CurrentPolarised == 0);
			}
		}

		public PlayerIndex CurrentPlayerIndex { get; private set; }
		public bool IsVibrationEnabled { get; set; }

		private float leftMotor = 0f;
		private float rightMotor = 0f;
		private int i;

		/// <summary>
		/// Maps an analog trigger value to 0 or 1, with 0.5 as the cutoff: 0.4 and 0.5 give 0, and
		/// 0.7 gives 1.
		/// </summary>
		private float PolariseFloat(float value) {
			if (value == 0f) {
				return 0f;
			}

			if (value == 1f) {
				return 1;
			}

			return value > 0.5f ? 1 : 0;
		}

		public bool IsControllerDisconnected {
			get {
				return !CurrentPadState.IsConnected;
			}
		}

		/// <summary>
		/// Creates a new instance of InputManager callback.
		/// </summary>
		public InputManager() {
			// Both states start out equal, so no click is reported on the first frame.
			LastPadState = CurrentPadState = GamePad.GetState(PlayerIndex.One);
			this.IsVibrationEnabled = true;
		}

		public void SetCurrentPlayerIndex(PlayerIndex index) {
			this.CurrentPlayerIndex = index;
		}

		/// <summary>
		/// Needs every listed button to be held; an empty list returns true.
		/// </summary>
		public bool IsDown(params Buttons[] buttons) {
			for (i = 0; i < buttons.Length; i++) {
				if (CurrentPadState.IsButtonDown(buttons[i]) == false) {
					return false;
				}
			}
			return true;
		}

		public bool IsDown(ThumbID thumb, ThumbDirection direction) {
			// Uses this frame's stick position.
			var currentState = thumb == ThumbID.Left ? CurrentPadState.ThumbSticks.Left : CurrentPadState.ThumbSticks.Right;

			switch (direction) {
				case ThumbDirection.Left:
					return currentState.X < 0f;
				case ThumbDirection.Right:
					return currentState.X > 0f;
				case ThumbDirection.Down:
					return currentState.Y < 0f;
				case ThumbDirection.Up:
					return currentState.Y > 0f;
				default:
					return false;
			}
		}

		public bool IsUp(params Buttons[] buttons) {
			for (i = 0; i < buttons.Length; i++) {
				if (CurrentPadState.IsButtonDown(buttons[i])) {
					return false;
				}
			}
			return true;
		}

		public bool IsUp(ThumbID thumb, ThumbDirection direction) {
			return !IsDown(thumb, direction);
		}

		/// <summary>
		/// A button click is reported on release: the button was down last frame and is up now.
		/// </summary>
		public bool IsClicked(Buttons button) {
			return LastPadState.IsButtonDown(button) && CurrentPadState.IsButtonUp(button);
		}

		public bool IsClicked(ThumbID thumb, ThumbDirection direction) {
			var lastState = thumb == ThumbID.Left ? LastPadState.ThumbSticks.Left : LastPadState.ThumbSticks.Right;
			var currentState = thumb == ThumbID.Left ? CurrentPadState.ThumbSticks.Left : CurrentPadState.ThumbSticks.Right;

			switch (direction) {
				case ThumbDirection.Left:
					// A stick click is the frame the stick leaves that side, for example X going
					// from -0.3 to 0.
					return lastState.X < 0f && currentState.X >= 0f;
				case ThumbDirection.Right:
					return lastState.X > 0f && currentState.X <= 0f;
				case ThumbDirection.Down:
					return lastState.Y < 0f && currentState.Y >= 0f;
				case ThumbDirection.Up:
					return lastState.Y > 0f && currentState.Y <= 0f;
				default:
					return false;
			}
		}

		public void Update(GameTime gameTime) {
			this.LastPadState = this.CurrentPadState;
			this.CurrentPadState = GamePad.GetState(this.CurrentPlayerIndex);
			this.UpdateGamePad();
		}

		private void UpdateGamePad() {
			//step 1
			//Check the health of GamePad and what's plugged in.
			if (this.CurrentPadState.IsConnected == false) {
				// While the pad is disconnected, the thumbs and triggers keep their last values,
				// and vibration is neither lowered nor sent.
				return;
			}

			//step 2
			//Update thumbs and triggers
			LeftThumb = CurrentPadState.ThumbSticks.Left;
			LeftTrigger = this.PolariseFloat(CurrentPadState.Triggers.Left);

			RightThumb = CurrentPadState.ThumbSticks.Right;
			RightTrigger = this.PolariseFloat(CurrentPadState.Triggers.Right);

			this.DecreaseVibration();
		}

		/// <summary>
		/// Each call lowers both motors by 0.1, so a full 1.0 fades to zero over about ten updates.
		/// Values are also clamped to the range 0 to 1.5.
		/// </summary>
		private void DecreaseVibration() {
			if (leftMotor > 0f) {
				leftMotor -= 0.1f;
			}
			if (leftMotor < 0f) {
				leftMotor = 0f;
			}

			if (rightMotor > 0f) {
				rightMotor -= 0.1f;
			}

			if (rightMotor < 0f) {
				rightMotor = 0f;
			}

			leftMotor = MathHelper.Clamp(leftMotor, 0f, 1.5f);
			rightMotor = MathHelper.Clamp(rightMotor, 0f, 1.5f);
			// Vibration is sent on every connected update, so each motor follows the current
			// decayed value.
			GamePad.SetVibration(this.CurrentPlayerIndex, leftMotor, rightMotor);
		}

		public void Vibrate(bool left, bool right) {
			if (this.IsVibrationEnabled == false) {
				return;
			}
			if (left) {
				this.leftMotor = 1f;
			}
			if (right) {
				this.rightMotor = 1f;
			}
		}

		/// <summary>
		/// Only positive values replace a motor; a zero or negative value leaves that motor to keep
		/// fading.
		/// </summary>
		public void Vibrate(float left, float right) {
			if (this.IsVibrationEnabled == false) {
				return;
			}
			if (left > 0f) {
				this.leftMotor = left;
			}
			if (right > 0f) {
				this.rightMotor = right;
			}
		}

	}
}
