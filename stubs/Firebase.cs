// Stand-in for Firebase Analytics and Messaging: no analytics server here, so each event becomes one
// log line; Deliver plays the push service's part.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics {
	public class Parameter {
		internal string text;

		public Parameter (string name, string value) {
			text = name + "=" + value;
		}
	}

	public static class FirebaseAnalytics {
		public static void LogEvent (string name, string parameterName, string parameterValue) {
			LogEvent(name, new Parameter(parameterName, parameterValue));
		}

		public static void LogEvent (string name, params Parameter[] parameters) {
			Debug.Log("Analytics: " + name + " " + string.Join(", ", parameters.Select(parameter => parameter.text)));
		}
	}
}

namespace Firebase.Messaging {
	public class FirebaseMessage {
		public bool NotificationOpened;
		public IDictionary<string, string> Data = new Dictionary<string, string>();
	}

	public class MessageReceivedEventArgs : EventArgs {
		public FirebaseMessage Message;
	}

	public class TokenReceivedEventArgs : EventArgs {
	}

	public static class FirebaseMessaging {
		public static EventHandler<TokenReceivedEventArgs> TokenReceived;
		public static EventHandler<MessageReceivedEventArgs> MessageReceived;

		/// <summary>The push service's part: hands a message to the subscribers.</summary>
		public static void Deliver (FirebaseMessage message) {
			MessageReceived?.Invoke(null, new MessageReceivedEventArgs { Message = message });
		}
	}
}
