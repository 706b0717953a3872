namespace IxdeTia.Shared
{
	/// <summary>
	/// Represents the result of a group of items.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class ApiResult<T>
	{
		/// <summary>
		/// The total count of the group of items.
		/// </summary>
		public int Total { get; set; }

		/// <summary>
		/// The items in the result.
		/// </summary>
		public T Data { get; set; }
	}
}
