using System;
namespace GoogleMobileAds.Api
{
	/// <summary>
	/// Args passed through a AdErrorEvent.
	/// </summary>
	public class AdErrorEventArgs : EventArgs
	{
		/// <summary>
		/// Message is set after construction by whoever raises the event.
		/// </summary>
		public AdErrorEventArgs() : base() {}
		/// <summary>
		/// Gets the error message.
		/// </summary>
		public string Message { get; set; }
	}
}
