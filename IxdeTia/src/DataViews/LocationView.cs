/*
 * View of a hold location on the board: its description, holdset, hold number and direction, with
 * a rotation in degrees derived from the direction. Setting Direction always recomputes Rotation
 * through GetRotation, and FromEntity builds views from Location rows. All caches every location
 * from the repository after the first read.
 */
using System.Collections.Generic;
using IxdeTia.Shared;
using IxdeTia.Extensions;
using IxdeTia.Data.Entities;

namespace IxdeTia.DataViews
{
    public class LocationView : BaseView
    {
        public string Holdset { get; set; }
        public string Description { get; set; }
        public int Rotation { get; set; }
        public string HoldNumber { get; set; }
        /// <summary>
        /// Backing field for Direction; the setter keeps Rotation in step, so assigning Rotation
        /// afterwards can make the two disagree.
        /// </summary>
        Direction direction;
        public Direction Direction
        {
            get
            {
                return direction;
            }
            set
            {
                direction = value;
                Rotation = GetRotation(Direction);
            }
        }
        /// <summary>
        /// Maps a direction to degrees in 45-degree steps: Up is 0, UpRight 45, Right 90, up to UpLeft
        /// at 315. Any other value, including Up and Center, yields 0.
        /// </summary>
        public static int GetRotation(Direction direction)
        {
            int result = 0;
            // Example: Direction.SE matches the third case and returns 135; W returns 270.
            switch (direction)
            {
                case Direction.NE:
                    result = 45;
                    break;
                case Direction.E:
                    result = 90;
                    break;
                case Direction.SE:
                    result = 135;
                    break;
                case Direction.S:
                    result = 180;
                    break;
                case Direction.SW:
                    result = 225;
                    break;
                case Direction.W:
                    result = 270;
                    break;
                case Direction.NW:
                    result = 315;
                    break;
                default:
                    break;
            }
            return result;
        }
        /// <summary>
        /// Once filled, this cache is never reloaded, so locations added to the repository later do
        /// not appear in All.
        /// </summary>
        static List<LocationView> all;
        public static List<LocationView> All
        {
            get
            {
                // Filled on the first read and cached afterwards.
                if (all.IsNull())
                {
                    all = new List<LocationView>();
                    App.Workunit.LocationRepository.GetAll().ForEach(it =>
                    {
                        var loc = FromEntity(it);
                        all.Add(loc);
                    });
                }
                return all;
            }
        }
        /// <summary>
        /// Copies only Description and Direction; Holdset and HoldNumber stay null. Assigning
        /// Direction already sets Rotation, and the explicit Rotation repeats the same GetRotation
        /// value.
        /// </summary>
        public static LocationView FromEntity(Location location)
        {
            var dir = location.Direction;
            var locationView = new LocationView
            {
                Description = location.Description,
                Direction = dir,
                Rotation = GetRotation(dir)
            };
            return locationView;
        }
        /// <summary>
        /// Compares against a HoldsetView by Description only, culture-sensitive; a null
        /// Description here throws unless the other's is also null.
        /// </summary>
        public int CompareTo(HoldsetView other)
        {
            if (this.Description == other.Description)
                return 0;
            return this.Description.CompareTo(other.Description);
        }
        public bool Equals(HoldsetView other)
        {
            if (this.Description.Equals(other.Description))
                return true;
            return false;
        }
    }
}
