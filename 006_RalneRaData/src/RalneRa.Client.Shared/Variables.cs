/*
 * Event data carrying one untyped parameter for a notification.
 */
using System;

namespace RalneRa.Data
{
	public class NotificationEventArgs2 : EventArgs
	{
		public object Parameter { get; }

		public NotificationEventArgs2(object parameter)
		{
			this.Parameter = parameter;
		}
	}
}
