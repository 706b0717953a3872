/*
 * Bindable selectable item holding an id, a description, a hold colour that starts at the app's
 * light grey, and a selected flag; the colour and flag setters raise change notifications.
 */
using IxdeTia.Helpers;
using Xamarin.Forms;

namespace IxdeTia.ViewModels {
    public class Selectable : BaseNotify {
        public Selectable() {
        }

        public Color HoldColor {
            get => holdColor; set {
                holdColor = value;
                SetPropertyChanged(nameof(HoldColor));
            }
        }

        /// <summary>
        /// Besides Selected, a change is also raised under the name Color, so bindings on that name
        /// refresh.
        /// </summary>
        public bool Selected {
            get => selected; set {
                selected = value;
                SetPropertyChanged(nameof(Selected));
                SetPropertyChanged(nameof(Color));
            }
        }

        public string Description { get; set; }

        public int Id { get; set; }

        Color holdColor = AppSettings.MoonLightGreyColor;
        bool selected;
    }
}
