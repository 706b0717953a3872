/*
 * Board configuration view with a description and low and high grade bounds.
 */
using IxdeTia.Data.Entities;

namespace IxdeTia.DataViews
{
    public class MoonBoardConfigurationView
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string LowGrade { get; set; }
        public string HighGrade { get; set; }
        /// <summary>
        /// Copies description and grades only; Id is not taken from the entity and stays 0.
        /// </summary>
        public static MoonBoardConfigurationView FromEntity(MoonBoardConfiguration entity)
        {
            return new MoonBoardConfigurationView
            {
                LowGrade = entity.LowGrade,
                HighGrade = entity.HighGrade,
                Description = entity.Description
            };
        }
    }
}
