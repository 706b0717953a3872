/*
 * Bindable data for one menu entry. The command to run and its parameter, the text, the icon and
 * the item kind are each backed by a BindableProperty, so XAML bindings and change notification
 * work. Every CLR property only reads or writes through GetValue and SetValue.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace IxdeTia.Masters
{
	public class MenuItem : BindableObject
	{
		/// <summary>
		/// Every property here defaults to two-way binding, so a bound view can write values back
		/// to its source; the command defaults to null.
		/// </summary>
		public static readonly BindableProperty ItemCommandProperty = BindableProperty.Create(
		   propertyName: nameof(ItemCommand),
		   returnType: typeof(ICommand),
		   declaringType: typeof(MenuItem),
		   defaultValue: default(ICommand),
		   defaultBindingMode: BindingMode.TwoWay
		   );

		public static readonly BindableProperty TextProperty = BindableProperty.Create(
			propertyName: nameof(Text),
			returnType: typeof(string),
			declaringType: typeof(MenuItem),
			defaultValue: default(string),
			defaultBindingMode: BindingMode.TwoWay);

		public static readonly BindableProperty IconProperty = BindableProperty.Create(
			propertyName: nameof(Icon),
			returnType: typeof(string),
			declaringType: typeof(MenuItem),
			defaultValue: default(string),
			defaultBindingMode: BindingMode.TwoWay);

		/// <summary>
		/// Entries that are never set read ItemType.MenuItem, the default registered here.
		/// </summary>
		public static readonly BindableProperty ItemTypeProperty = BindableProperty.Create(
			propertyName: nameof(ItemType),
			returnType: typeof(ItemType),
			declaringType: typeof(MenuItem),
			defaultValue: ItemType.MenuItem,
			defaultBindingMode: BindingMode.TwoWay);

		public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
			propertyName: nameof(CommandParameter),
			returnType: typeof(object),
			declaringType: typeof(MenuItem),
			defaultValue: default(object),
			defaultBindingMode: BindingMode.TwoWay);

		public object CommandParameter
		{
			get
			{
				return GetValue(CommandParameterProperty);
			}
			set
			{
				SetValue(CommandParameterProperty, value);
			}
		}

		public ItemType ItemType
		{
			get
			{
				// GetValue returns object; the returnType in the registration limits stored values
				// to ItemType.
				return (ItemType)GetValue(ItemTypeProperty);
			}
			set
			{
				SetValue(ItemTypeProperty, value);
			}
		}

		public ICommand ItemCommand
		{
			get
			{
				return (ICommand)GetValue(ItemCommandProperty);
			}
			set
			{
				SetValue(ItemCommandProperty, value);
			}
		}

		public string Text
		{
			get
			{
				return (string)GetValue(TextProperty);
			}
			set
			{
				SetValue(TextProperty, value);
			}
		}

		public string Icon
		{
			get
			{
				return (string)GetValue(IconProperty);
			}
			set
			{
				SetValue(IconProperty, value);
			}
		}
	}
}
