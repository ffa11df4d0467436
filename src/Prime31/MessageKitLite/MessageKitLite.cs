using System;
using System.Collections.Generic;
using UnityEngine;


namespace Prime31.MessageKitLite
{
	/// <summary>
	/// Static registry that maps a message id to its receivers. Observers stay registered until
	/// they are removed or the table is cleared.
	/// </summary>
	public static class MessageKitLite
	{
		static Dictionary<int,List<MessageReceiver>> _messageTable = new Dictionary<int,List<MessageReceiver>>();


		#region Public API

		public static void addObserver( int messageType, MessageReceiver handler )
		{
			List<MessageReceiver> handlers = null;

			if( !_messageTable.TryGetValue( messageType, out handlers ) )
			{
				handlers = new List<MessageReceiver>();
				_messageTable.Add( messageType, handlers );
			}

			// Registering the same handler twice keeps one entry, so a single post never reaches
			// it twice.
			if( !handlers.Contains( handler ) )
				_messageTable[messageType].Add( handler );
		}


		/// <summary>
		/// Unknown ids and handlers are ignored. The list stays in the table even when it becomes
		/// empty.
		/// </summary>
		public static void removeObserver( int messageType, MessageReceiver handler )
		{
			List<MessageReceiver> handlers = null;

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
			List<MessageReceiver> handlers = null;

			if( _messageTable.TryGetValue( messageType, out handlers ) )
			{
				// Walking backwards lets a receiver remove itself during dispatch without skipping
				// the next one. Receivers are notified newest first, and any added during a post
				// wait for the next post.
				for( int i = handlers.Count - 1; i >= 0; --i )
					handlers[i].onMessageReceived( messageType );
			}
		}


		/// <summary>
		/// clears the messageType table of all handlers
		/// </summary>
		/// <param name="messageType"></param>
		public static void clearMessageTable( int messageType )
		{
			// Drops every receiver for this id; a later addObserver starts a fresh list.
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

		#endregion

	}


	/// <summary>
	/// same as the non-generic version but passes whatever type you want. This is much more efficient than boxing
	/// whatever type you are sending since we use a different dictionary for each variation of param types.
	/// </summary>
	public static class MessageKitLite<U>
	{
		/// <summary>
		/// Each type argument gets its own static table. A receiver added to
		/// MessageKitLite&lt;int&gt; never gets posts sent through MessageKitLite&lt;float&gt; or
		/// the non-generic class, even for the same id.
		/// </summary>
		static Dictionary<int,List<MessageReceiver<U>>> _messageTable = new Dictionary<int,List<MessageReceiver<U>>>();


		#region Public API

		public static void addObserver( int messageType, MessageReceiver<U> handler )
		{
			List<MessageReceiver<U>> handlers = null;

			if( !_messageTable.TryGetValue( messageType, out handlers ) )
			{
				handlers = new List<MessageReceiver<U>>();
				_messageTable.Add( messageType, handlers );
			}

			if( !handlers.Contains( handler ) )
				_messageTable[messageType].Add( handler );
		}


		public static void removeObserver( int messageType, MessageReceiver<U> handler )
		{
			List<MessageReceiver<U>> handlers = null;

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
		public static void post( int messageType, U param )
		{
			List<MessageReceiver<U>> handlers = null;

			if( _messageTable.TryGetValue( messageType, out handlers ) )
			{
				for( int i = handlers.Count - 1; i >= 0; --i )
					handlers[i].onMessageReceived( messageType, param );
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

		#endregion

	}


	/// <summary>
	/// same as the non-generic version but passes whatever type you want. This is much more efficient than boxing
	/// whatever type you are sending since we use a different dictionary for each variation of param types.
	/// </summary>
	public static class MessageKitLite<U, V>
	{
		/// <summary>
		/// Each &lt;U, V&gt; pair has a separate table, with the same rules as above.
		/// </summary>
		static Dictionary<int, List<MessageReceiver<U, V>>> _messageTable = new Dictionary<int, List<MessageReceiver<U, V>>>();


		#region Public API

		public static void addObserver( int messageType, MessageReceiver<U, V> handler )
		{
			List<MessageReceiver<U, V>> handlers = null;

			if( !_messageTable.TryGetValue( messageType, out handlers ) )
			{
				handlers = new List<MessageReceiver<U, V>>();
				_messageTable.Add( messageType, handlers );
			}

			if( !handlers.Contains( handler ) )
				_messageTable[messageType].Add( handler );
		}


		public static void removeObserver( int messageType, MessageReceiver<U, V> handler )
		{
			List<MessageReceiver<U, V>> handlers = null;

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
		public static void post( int messageType, U firstParam, V secondParam )
		{
			List<MessageReceiver<U, V>> handlers = null;

			if( _messageTable.TryGetValue( messageType, out handlers ) )
			{
				for( int i = handlers.Count - 1; i >= 0; --i )
					handlers[i].onMessageReceived( messageType, firstParam, secondParam );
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

		#endregion

	}
}
