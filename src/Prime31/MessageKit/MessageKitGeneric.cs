/*
 * Static publish-subscribe tables map an integer message type to a list of handlers, which take
 * one argument in the first class and two in the second. Each constructed generic type has its own
 * table, so handlers registered through MessageKit<int> never receive posts made through
 * MessageKit<string> or MessageKit<int,int>. Observers are added and removed per message type, and
 * post calls the handlers currently listed for that type. The clear methods drop those lists and
 * logObservers prints them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


namespace Prime31.MessageKit
{
	public static class MessageKit<U>
	{
		/// <summary>
		/// This is a static field in a generic class, so one table exists for each type argument.
		/// </summary>
		static Dictionary<int, List<Action<U>>> _messageTable = new Dictionary<int, List<Action<U>>>();


		public static void addObserver( int messageType, Action<U> handler )
		{
			List<Action<U>> _localHandlers = null;
			
			if( !_messageTable.TryGetValue( messageType, out _localHandlers ) )
			{
				// create handler list if it doesn't exist
				_localHandlers = new List<Action<U>>();
				_messageTable.Add( messageType, _localHandlers );
			}

			// A duplicate registration is ignored, since delegates compare equal when they share a
			// target and a method.
			if( !_localHandlers.Contains( handler ) )
				_messageTable[messageType].Add( handler );
		}


		public static void removeObserver( int messageType, Action<U> handler )
		{
			List<Action<U>> _localHandlers = null;

			if( _messageTable.TryGetValue( messageType, out _localHandlers ) ) 
			{
				// The list stays in the table even after it becomes empty.
				if( _localHandlers.Contains( handler ) )
					_localHandlers.Remove( handler );
			}
		}


		/// <summary>
		/// Post a notification with parameters
		/// </summary>
		/// <param name="messageType">Message type</param>
		/// <param name="param">Parameter data</param>
		public static void post( int messageType, U param )
		{
			List<Action<U>> _localHandlers = null;

			// Handlers run newest first. A handler added during a post lands past the current
			// index and is not called until the next post. An exception thrown by a handler stops
			// the handlers after it.
			if( _messageTable.TryGetValue( messageType, out _localHandlers ) ) 
			{
				// we iterate in reverse to allow observers to unregister themselves in their onNotification method without a problem
				for (var i = _localHandlers.Count - 1; i >= 0; i--)
					_localHandlers[i]( param );
			}
		}


		/// <summary>
		/// Drops all handlers for this message type at once.
		/// </summary>
		public static void clearMessageTable( int messageType )
		{
			if( _messageTable.ContainsKey( messageType ) )
				_messageTable.Remove( messageType );
		}


		public static void clearMessageTable()
		{
			_messageTable.Clear();
		}


		public static void logObservers( int messageType )
		{
			// A static handler has a null Target, which prints as empty.
			if( _messageTable.ContainsKey( messageType ) && _messageTable[messageType].Count > 0 )
			{
				var sb = new StringBuilder();
				sb.AppendLine( "MessageType: " + messageType + " has " + _messageTable[messageType].Count + " Observers" );
				for( int i = 0; i < _messageTable[messageType].Count; i++ )
				{
					var handler = _messageTable[messageType][i];
					sb.AppendLine( "Target: " + handler.Target + "\t Method: " + handler.Method );
				}

				Debug.Log( sb.ToString() );
			}
			else
			{
				Debug.Log( "MessageType: " + messageType + " has no observers" );
			}
		}
	}

	
	/// <summary>
	/// Behaves the same as the one-argument class, but keeps its own table for each pair of type
	/// arguments.
	/// </summary>
	public static class MessageKit<U,V>
	{
		static Dictionary<int, List<Action<U,V>>> _messageTable = new Dictionary<int, List<Action<U,V>>>();


		public static void addObserver( int messageType, Action<U,V> handler )
		{
			List<Action<U,V>> _localHandlers = null;
			
			if( !_messageTable.TryGetValue( messageType, out _localHandlers ) )
			{
				// create handler list if it doesn't exist
				_localHandlers = new List<Action<U,V>>();
				_messageTable.Add( messageType, _localHandlers );
			}

			if( !_localHandlers.Contains( handler ) )
				_messageTable[messageType].Add( handler );
		}


		public static void removeObserver( int messageType, Action<U,V> handler )
		{
			List<Action<U,V>> _localHandlers = null;

			if( _messageTable.TryGetValue( messageType, out _localHandlers ) ) 
			{
				if( _localHandlers.Contains( handler ) )
					_localHandlers.Remove( handler );
			}
		}


		/// <summary>
		/// Post a notification with parameters
		/// </summary>
		/// <param name="messageType">Message type</param>
		/// <param name="firstParam">First parameter data</param>
		/// <param name="secondParam">Second parameter data</param>
		public static void post( int messageType, U firstParam, V secondParam )
		{
			List<Action<U,V>> _localHandlers = null;

			// As in the one-argument post, the first handler registered is called last.
			if( _messageTable.TryGetValue( messageType, out _localHandlers ) ) 
			{
				// we iterate in reverse to allow observers to unregister themselves in their onNotification method without a problem
				for (var i = _localHandlers.Count - 1; i >= 0; i--)
					_localHandlers[i]( firstParam, secondParam );
			}
		}


		public static void clearMessageTable( int messageType )
		{
			if( _messageTable.ContainsKey( messageType ) )
				_messageTable.Remove( messageType );
		}


		public static void clearMessageTable()
		{
			_messageTable.Clear();
		}


		public static void logObservers( int messageType )
		{
			if( _messageTable.ContainsKey( messageType ) && _messageTable[messageType].Count > 0 )
			{
				var sb = new StringBuilder();
				sb.AppendLine( "MessageType: " + messageType + " has " + _messageTable[messageType].Count + " Observers" );
				for( int i = 0; i < _messageTable[messageType].Count; i++ )
				{
					var handler = _messageTable[messageType][i];
					sb.AppendLine( "Target: " + handler.Target + "\t Method: " + handler.Method );
				}

				Debug.Log( sb.ToString() );
			}
			else
			{
				Debug.Log( "MessageType: " + messageType + " has no observers" );
			}
		}
	}
}
