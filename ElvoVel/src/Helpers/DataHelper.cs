/*
 * Fetches server data for the current customer, using the customer id and API key stored in the
 * application settings, and reshapes it for the UI. Parameter descriptions become a dictionary
 * keyed by id. Firmware entries become a dictionary from firmware key to a display label built by
 * GetFirmwareDescription.
 */
using ElvoVel.CloudHandlers;
using ElvoVel.Communications.DataRetrievers;
using ElvoVel.Communications.DTOs;
using ElvoVel.Communications.Helpers.DataAccess;
using ElvoVel.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace ElvoVel.Helpers
{
    internal static class DataHelper
    {
        public static async Task<Dictionary<int, DescriptionsResponse>> GetParameterDescriptions()
        {
            var descriptions = await new DescriptionsRetriever().GetParameterDescriptions(Settings.Default.IdCustomer, Settings.Default.APIKey);
            // ToDictionary throws if two descriptions share an id.
            return descriptions.ToDictionary(item => item.id, item => item);
        }

        public static async Task<System.Version> GetVersion()
        {
            return await new MiscRetrievers().GetVersion(Settings.Default.IdCustomer, Settings.Default.APIKey);
        }

        public static async Task<Dictionary<string, string>> GetFirmwareVersions()
        {
            Dictionary<string, string> firmwareVersions = null;

            string idCustomer = Settings.Default.IdCustomer;
            string apiKey = Settings.Default.APIKey;

            DataAccessResponse<List<FirmwareListItem>> daResponse = await FirmwareRetriever.GetFirmwareVersions(ConfigHelper.GetURL(), idCustomer, apiKey);
            // A failed request becomes an exception carrying the response's user error message, so
            // callers get a dictionary or an exception. Duplicate firmware keys also throw.
            if (daResponse.Success)
                firmwareVersions = daResponse.Response.ToDictionary(item => item.FirmwareKey, GetFirmwareDescription);
            else
                throw new Exception(daResponse.UserErrorMessage);

            return firmwareVersions;
        }

        private static string GetFirmwareDescription(FirmwareListItem item)
        {
            // DateReleased must be exactly eight digits in year-month-day order, or this throws
            // FormatException. The label shows the date with the current culture's abbreviated
            // month name in upper case, so version "1.2" yields "v 1.2 - (" plus that date and
            // ")".
            DateTime datePosted = DateTime.ParseExact(item.DateReleased, "yyyyMMdd", CultureInfo.InvariantCulture);

            string description = "v " + item.Version + " - (" + datePosted.ToString("yyyy-MMM-dd").ToUpper() + ")";

            // An entry whose AvailableVersion is zero is tagged Private and never Beta, even when
            // BetaVersion is 1. Otherwise a BetaVersion of 1 adds Beta, and any other value adds
            // nothing.
            if (item.AvailableVersion == 0)
                description = description + " (Private)";
            else
                if (item.BetaVersion == 1)
                description = description + " (Beta)";

            return description;
        }
    }
}
