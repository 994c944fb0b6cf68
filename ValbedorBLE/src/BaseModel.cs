/*
 * Base for observable models: setters go through SetProperty, which stores a new value and raises
 * PropertyChanged only when it differs and passes the optional validator. A separate static event
 * carries change notices for static properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Valbedor.BLE
{
	public class BaseModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Returns true only when the value was stored; the validator receives the old value then
		/// the new one, and onChanged runs before listeners are notified.
		/// </summary>
		protected virtual bool SetProperty<T>(ref T backingStore, T value,
			[CallerMemberName] string propertyName = "",
			Action onChanged = null,
			Func<T, T, bool> validateValue = null)
		{
			if (EqualityComparer<T>.Default.Equals(backingStore, value))
				return false;

			if (validateValue != null && !validateValue(backingStore, value))
				return false;

			backingStore = value;
			onChanged?.Invoke();
			OnPropertyChanged(propertyName);
			return true;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#region Static properties

		public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;

		public static void OnStaticPropertyChanged(string propertyName)
		{
			StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
