/*
 * Settings holding a qualifiers-live flag and a non-nullable DateTime paired with it.
 */
using IxdeTia.Extensions;
using Newtonsoft.Json;
using System;

namespace IxdeTia.Shared.Views
{
	public class SystemSettingsView
	{
		public bool MoonBoardMastersQualifiersLive { get; set; }

		public DateTime MoonBoardMastersQualifiersLiveDate { get; set; }
  }
}
