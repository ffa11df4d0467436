using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


namespace Prime31.MessageKit
{
	/// <summary>
	/// Follows the same registry rules as MessageKitLite, with plain Action handlers.
	/// </summary>
	public static class MessageKit
	{
		static Dictionary<int,List<Action>> _messageTable = new Dictionary<int,List<Action>>();


		#region Public API

		public static void addObserver( int messageType, Action handler )
		{
			List<Action> handlers = null;

			if( !_messageTable.TryGetValue( messageType, out handlers ) )
			{
				handlers = new List<Action>();
				_messageTable.Add( messageType, handlers );
			}

			// Delegates compare by target and method. The same method group added twice is stored
			// once, but a separately written lambda never equals an earlier one, so keep the
			// delegate you passed if you will need to remove it.
			if( !handlers.Contains( handler ) )
				_messageTable[messageType].Add( handler );
		}


		public static void removeObserver( int messageType, Action handler )
		{
			List<Action> handlers = null;

			if( _messageTable.TryGetValue( messageType, out handlers ) )
			{
				if( handlers.Contains( handler ) )
					handlers.Remove( handler );
			}
		}


		/// <summary>
		/// Similar to a .Net delegate, this notifies the handler that an event has occured. This will
		/// in turn walk the observer list and notify them of the event.
		/// </summary>
		/// <param name="messageType">Message type.</param>
		public static void post( int messageType )
		{
			List<Action> handlers = null;

			if( _messageTable.TryGetValue( messageType, out handlers ) )
			{
				for( int i = handlers.Count - 1; i >= 0; --i )
					handlers[i]();
			}
		}


		/// <summary>
		/// clears the messageType table of all handlers
		/// </summary>
		/// <param name="messageType"></param>
		public static void clearMessageTable( int messageType )
		{
			if( _messageTable.ContainsKey( messageType ) )
				_messageTable.Remove( messageType );
		}


		/// <summary>
		/// clears the entire messageType table of all handlers
		/// </summary>
		public static void clearMessageTable()
		{
			_messageTable.Clear();
		}

        /// <summary>
        /// Debug helper that logs each handler's target object and method for one id.
        /// </summary>
        public static void LogObservers(int messageType)
        {
            if (!_messageTable.ContainsKey(messageType) || _messageTable[messageType].Count == 0)
            {
				Debug.Log("MessageType: " + messageType + " has no observers");
                return;
            }

			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("MessageType: " + messageType + " has " + _messageTable[messageType].Count + " Observers");
			for(int i = 0; i < _messageTable[messageType].Count; i++)
            {
				var observer = _messageTable[messageType][i];
				stringBuilder.AppendLine("Target: " + observer.Target + "\t Method: " + observer.Method);
            }

            Debug.Log(stringBuilder);
        }


        #endregion

    }
}
