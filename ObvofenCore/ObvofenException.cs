/*
 * Wraps another exception with the game time, a hint and a grade. It takes its message from the
 * inner exception and records the local time at which it was created.
 */
using System;

namespace Obvofen.Core {


	/// <summary>
	/// Represents something wrong in the game.
	/// </summary>
	public class ObvofenException : Exception {


		public TimeSpan GameTime { get; private set; }
		public DateTime DateTime { get; private set; }
		public string HintMessage { get; private set; }
		public ExceptionGrade Grade { get; private set; }

		/// <summary>
		/// innerException must not be null, because its Message is read for the base constructor.
		/// </summary>
		public ObvofenException(Exception innerException, TimeSpan gameTime, string hintMessage, ExceptionGrade grade)
           : base(innerException.Message, innerException) {
			this.GameTime = gameTime;
			this.HintMessage = hintMessage;
			this.Grade = grade;
			this.DateTime = DateTime.Now;
		}

		public string FormattedMessage() {
			return this.ToString();
		}

	}
}
