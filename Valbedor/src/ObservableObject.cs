/*
 * Base for bindable objects. SetProperty stores a new value only when it differs from the current
 * one and passes the optional validator, which receives the old value and then the new one. It
 * then runs onChanged and raises PropertyChanged for the caller's property name, which
 * CallerMemberName fills in, and returns whether the value was stored.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Valbedor.BLE;
using System.Collections.Generic;

namespace Valbedor
{
	public class ObservableObject : INotifyPropertyChanged
	{
		protected virtual bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", Action onChanged = null, Func<T, T, bool> validateValue = null)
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
	}
}
