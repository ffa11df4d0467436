/*
 * Receivers for messages identified by an int type, with zero, one or two typed parameters.
 */
namespace Prime31.MessageKitLite
{
	public interface MessageReceiver
	{
		void onMessageReceived( int messageType );
	}


	public interface MessageReceiver<U>
	{
		void onMessageReceived( int messageType, U param );
	}


	public interface MessageReceiver<U, V>
	{
		void onMessageReceived( int messageType, U firstParam, V secondParam );
	}
}
