using IxdeTia.Extensions;
using Newtonsoft.Json;

namespace IxdeTia.Shared.Views
{
    /// <summary>
    /// A board in the public board directory, as the API lists it.
    /// </summary>
    public class MoonBoardDirectoryView
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string FullAddress { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Url { get; set; }
        public string Email { get; set; }
        public string Telephone { get; set; }

        /// <summary>
        /// File name of the board's picture, relative to the directory image address.
        /// </summary>
        public string ImageUrl { get; set; }

        public bool IsLed { get; set; }
        public bool IsCommercial { get; set; }

        /// <summary>
        /// "City, Country", or whichever of the two is set.
        /// </summary>
        [JsonIgnore]
        public string CityAndCountry => City.IsEmpty() ? Country : Country.IsEmpty() ? City : $"{City}, {Country}";
    }
}
