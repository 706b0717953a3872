/*
 * A picker that takes a list of arbitrary objects as ItemsSource and keeps an object SelectedItem
 * in step with the base SelectedIndex. When ItemsSource changes, the shown strings are rebuilt
 * from each item's ToString. If BindTo names a property, they come from that property's value,
 * found by reflection. Selection flows both ways. Setting SelectedItem looks up the matching
 * index. A change of SelectedIndex writes the item at that index back to SelectedItem, whose
 * callback then works out an index again. BindTo should be set before ItemsSource, since the shown
 * strings are built only when ItemsSource changes.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using IxdeTia.Extensions;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonPicker : Picker
    {
        public static readonly BindableProperty ItemsSourceProperty =
			BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(MoonPicker), null, BindingMode.OneWay, null, OnItemsSourceChanged, null, null, null);

        public static BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(MoonPicker), null, BindingMode.TwoWay, null, OnSelectedItemChanged, null, null, null);

        public static BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(MoonPicker), Color.Gray, BindingMode.OneWay);

        /// <summary>
        /// Names a property on the items, matched by name ignoring case. When it is empty, items
        /// are shown and matched as whole objects.
        /// </summary>
        public static BindableProperty BindToProperty = BindableProperty.Create("BindTo", typeof(string), typeof(MoonPicker), null, BindingMode.OneWay);

        public string BindTo
        {
            get { return (string)GetValue(BindToProperty); }
            set { SetValue(BindToProperty, value); }
        }

        public Color BorderColor
		{
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
		}

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public IList ItemsSource
        {
            // An IList source is returned as it is. Any other enumerable is copied into a new List
            // on every get, so each access in the selection code enumerates the source again.
            get => GetValue(ItemsSourceProperty) as IList ?? (GetValue(ItemsSourceProperty) as IEnumerable)?.Cast<object>().ToList();
            set => SetValue(ItemsSourceProperty, value);
        }

		private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
		{
            var picker = bindable as MoonPicker;
			// A null source leaves the previous shown strings in place. The selection code then
			// sees no ItemsSource and does nothing.
			if (newValue.IsNotNull())
			{
                picker.Items.Clear();
				picker.AddItems(newValue as IEnumerable);
			}
		}

        public static void OnSelectedItemChanged(BindableObject bo, object oldValue, object newValue)
        {
            var picker = bo as MoonPicker;
            if (picker.ItemsSource.IsNotNull() && newValue.IsNotNull())
            {
                if (picker.BindTo.IsNotEmpty())
                {
                    // The property is looked up on the runtime type of each object, so items of
                    // different types that share a property name can still match.
                    var bindProperty = newValue.GetType().GetRuntimeProperties().FirstOrDefault(it => string.Equals(it.Name, picker.BindTo, StringComparison.OrdinalIgnoreCase));
					for (int i = 0; i < picker.ItemsSource.Count; i++)
					{
                        var itemProperty = picker.ItemsSource[i].GetType().GetRuntimeProperties().FirstOrDefault(it => string.Equals(it.Name, picker.BindTo, StringComparison.OrdinalIgnoreCase));
                        // Values are compared by their ToString text. For example, with BindTo
                        // "id", an Id of 7 on newValue matches an item at index 2 whose Id is the
                        // string "7", and index 2 is selected. The first match wins. With no
                        // match, or a null value on newValue, SelectedIndex keeps its previous
                        // value.
                        if (bindProperty.IsNotNull() && itemProperty.IsNotNull() && bindProperty.GetValue(newValue).IsNotNull() &&
                            itemProperty.GetValue(picker.ItemsSource[i])?.ToString() == bindProperty.GetValue(newValue).ToString())
						{
                            picker.SelectedIndex = i;
							break;
						}
					}    
				}
                else
                {
                    // IndexOf uses the items' equality and returns -1, meaning no selection, when
                    // newValue is not in the list.
                    picker.SelectedIndex = picker.ItemsSource.IndexOf(newValue);
                }
            }
            else if (picker.ItemsSource.IsNotNull() && newValue.IsNull())
            {
                picker.SelectedIndex = -1;
            }
        }

        private void AddItems(IEnumerable items)
        {
            if (BindTo.IsNotEmpty())
            {
                foreach (var item in items)
                {
                    var bindedProperty = item.GetType().GetRuntimeProperties().FirstOrDefault(it => string.Equals(it.Name, BindTo, StringComparison.OrdinalIgnoreCase));
                    if (bindedProperty.IsNotNull())
                    {
                        // A null property value shows as an empty entry. Items that lack the
                        // property add no entry at all.
                        this.Items.Add(bindedProperty.GetValue(item)?.ToString() ?? string.Empty);
                    }
                }
            }
            else
            {
                foreach (var item in items)
                {
                    Items.Add(item.ToString());
                }
            }
        }

        public MoonPicker()
        {
            TextColor = AppSettings.MoonGreyColor;
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(MoonPicker));
            // This subscription ties every change of SelectedIndex, including user picks, back to
            // SelectedItem.
            SelectedIndexChanged += MoonPicker_SelectedIndexChanged;
        }

        void MoonPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
			if (ItemsSource.IsNotNull())
			{
                // Writing SelectedItem enters OnSelectedItemChanged again, which works out an
                // index for the same item. The round trip settles once the index stops changing.
                this.SelectedItem = SelectedIndex == -1 ? null : ItemsSource[SelectedIndex];
			}
        }
    }
}
