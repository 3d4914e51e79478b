using System;
using System.Collections.Generic;
using System.IO;
using OBVATO.Utilities.Extensions;
using Newtonsoft.Json;
using System.Linq;
using System.Net;
using OBVATO.Utilities.GeoLocalisation;

namespace OBVATO.Utilities
{
	///------------------------------------------------------------------------------------
	/// <summary>this class response to a simple geocoding query.
	/// <para>
	/// The Geocoding API serves HTTP URL requests with JSON outputs per the RFC4627
	/// specification if the JSON output is used. The OutputFormat parameter may be omitted
	/// for default output, which is JSON.
	/// </para>
	/// <para>
	/// It has been assumed there will be no XML output ever and so it has not been used!!!!
	/// </para>
	///</summary>
	///------------------------------------------------------------------------------------
	public static class GoogleGeoCoder
	{
		private const string GOOGLE_GEOCODING_URI = "https://maps.googleapis.com/maps/api/geocode/json?address=";
		private const string GOOGLE_GEOCODING_KEY = "&key=YOUR_API_KEY";

		public const string ADDRESS_COMPONENT_TYPE_STREET_ADDRESS = @"street_address"; // Indicates a precise street address.
		public const string ADDRESS_COMPONENT_TYPE_ROUTE = @"route"; // Indicates a named route (such as "US 101").
		public const string ADDRESS_COMPONENT_TYPE_INTERSECTION = @"intersection"; // Indicates a major intersection, usually of two major roads.
		public const string ADDRESS_COMPONENT_TYPE_POLITICAL = @"political "; // Indicates a political entity. Usually, this type indicates a polygon of some civil administration.
		public const string ADDRESS_COMPONENT_TYPE_COUNTRY = @"country"; // Indicates the national political entity, and is typically the highest order type returned by the Geocoder.
		public const string ADDRESS_COMPONENT_TYPE_ADMIN_AREA_1 = @"administrative_area_level_1"; // Indicates a first-order civil entity below the country level. Within the, civil entities are subdivisions of the country. Within other countries, this administrative level may not be available for all locations.
		public const string ADDRESS_COMPONENT_TYPE_ADMIN_AREA_2 = @"administrative_area_level_2"; // Indicates a second-order civil entity below the country level. Within the, these administrative levels represent counties. Not all locations have values for this level.
		public const string ADDRESS_COMPONENT_TYPE_ADMIN_AREA_3 = @"administrative_area_level_3"; // Indicates a third-order civil entity below the country level. This type indicates a minor civil division. Not all locations have values for this level.
		public const string ADDRESS_COMPONENT_TYPE_ADMIN_AREA_4 = @"administrative_area_level_4"; // Indicates a fourth-order civil entity below the country level. This type indicates a minor civil division. Not all locations have values for this level.
		public const string ADDRESS_COMPONENT_TYPE_ADMIN_AREA_5 = @"administrative_area_level_5"; // Indicates a fifth-order civil entity below the country level. This type indicates a minor civil division. Not all locations have values for this level.
		public const string ADDRESS_COMPONENT_TYPE_COLLOQUIAL_AREA = @"colloquial_area"; // Indicates a commonly-used alternative name for the entity.
		public const string ADDRESS_COMPONENT_TYPE_LOCALITY = @"locality"; // Indicates an incorporated city or town political entity.
		public const string ADDRESS_COMPONENT_TYPE_SUBLOCALITY = @"sublocality"; // Indicates a first-order civil entity below a locality. For some locations may receive one of the additional types: sublocality_level_1 to sublocality_level_5. Each sublocality level is a civil entity. Larger numbers indicate a smaller geographic area.
		public const string ADDRESS_COMPONENT_TYPE_NEIGHBORHOOD = @"neighborhood"; // Indicates a named neighborhood
		public const string ADDRESS_COMPONENT_TYPE_PREMISE = @"premise"; // Indicates a named location, usually a building or collection of buildings with a common name
		public const string ADDRESS_COMPONENT_TYPE_SUBPREMISE = @"subpremise"; // Indicates a first-order entity below a named location, usually a singular building within a collection of buildings with a common name
		public const string ADDRESS_COMPONENT_TYPE_POSTAL_CODE = @"postal_code"; // Indicates a postal code as used to address postal mail within the country.
		public const string ADDRESS_COMPONENT_TYPE_NATURAL_FEATURE = @"natural_feature";// Indicates a prominent natural feature.
		public const string ADDRESS_COMPONENT_TYPE_AIRPORT = @"airport"; // Indicates an airport.
		public const string ADDRESS_COMPONENT_TYPE_PARK = @"park"; // Indicates a named park.
		public const string ADDRESS_COMPONENT_TYPE_POST_BOX = @"post_box"; // Indicates a named post box.
		public const string ADDRESS_COMPONENT_TYPE_STREET_NUMBER = @"street_number"; // Indicates the precise street number.
		public const string ADDRESS_COMPONENT_TYPE_FLOOR = @"floor"; // Indicates the floor of a building address.
		public const string ADDRESS_COMPONENT_TYPE_ROOM = @"room"; // Indicates the room of a building address.

		/// <summary>
		/// Returns the parsed service reply. An empty or null address skips the network call and
		/// yields INVALID_REQUEST with no results array. Network and HTTP failures are not caught
		/// here and reach the caller.
		/// </summary>
		public static GeocodeResponse GetGeocodeResponse(string formatedAddress)
        {
			if (String.IsNullOrEmpty(formatedAddress))
				return new GeocodeResponse { status = (GeocodeResponseStatus)GeocodeResponseStatus.INVALID_REQUEST };

			// assemble the query string
			var address = formatedAddress
				.RemoveDiatrics()
				.ToLower()
				.Split(new[] { ",", "(", ")", "+", " " }, StringSplitOptions.RemoveEmptyEntries);
			// Example: "Main St, (Unit 4)" becomes main+st+unit+4. Commas, brackets, plus signs
			// and spaces only split words, so none of them reach the service.
			var sRequestString = GOOGLE_GEOCODING_URI + string.Join("+", address.Select(a => Uri.EscapeDataString(a))) + GOOGLE_GEOCODING_KEY;

			// fetch
			var strJson = string.Empty;
			// The request is sent synchronously and blocks the calling thread until the service
			// answers.
			var rq = (HttpWebRequest)WebRequest.Create(sRequestString);
			rq.Method = "GET";
			rq.ContentType = "application/json; charset=utf-8";
			rq.Accept = "application/json";
			// The response object itself is not disposed. Only the reader over its stream is
			// closed.
			using (StreamReader reader = new StreamReader(((HttpWebResponse)rq.GetResponse()).GetResponseStream()))
			{
				strJson = reader.ReadToEnd();
			}
			// The status text is read into the GeocodeResponseStatus enum by name. Service fields
			// map onto the public fields of the classes below by their exact names.
			return JsonConvert.DeserializeObject(strJson, typeof(GeocodeResponse)) as GeocodeResponse;
		}

		/// <summary>
		/// Flattens each geocoding result into one JCAddress, in the order the service returned
		/// them. The list is created before the lookup, so it is never null when this returns
		/// normally.
		/// </summary>
		public static GeocodeResponseStatus ConvertAddress(string formatedAddress, out List<JCAddress> addresses)
		{
			addresses = new List<JCAddress>();
			var geodoceResp = GetGeocodeResponse(formatedAddress);

			// process geometry->bounds, geometry->components
			foreach (GeocodingResult result in geodoceResp.results ?? new GeocodingResult[0])
			{
                // iterate through address components of this result
				JCAddress address = new JCAddress();
				// Street number and route arrive as separate components and are joined only after
				// all components of this result have been read.
				var StreetNumber = "";
				var Street = "";

				foreach (GeocodingAddressComponent component in result.address_components)
				{
					// grab type
                    if (component. types.Contains(ADDRESS_COMPONENT_TYPE_STREET_NUMBER))
					{
						StreetNumber = component.long_name;
					}
					else if (component.types.Contains(ADDRESS_COMPONENT_TYPE_ROUTE))
					{
						Street = component.long_name;
					}
					else if (component.types.Contains(ADDRESS_COMPONENT_TYPE_LOCALITY))
					{
						address.City = component.long_name;
					}
					else if (component.types.Contains(ADDRESS_COMPONENT_TYPE_ADMIN_AREA_1))
					{
						address.Division = component.long_name;
						// The short name is kept as the abbreviation, for example a two-letter
						// state code.
						address.ABDivision = component.short_name;
					}
					else if (component.types.Contains(ADDRESS_COMPONENT_TYPE_COUNTRY))
					{
						address.Country = component.long_name;
						address.ABCountry = component.short_name;
					}
					else if (component.types.Contains(ADDRESS_COMPONENT_TYPE_POSTAL_CODE))
					{
						address.PostalCode = component.long_name;
					}
				}

				// When either part is missing, the result still holds a space, e.g. " Main Street"
				// or "12 ".
				address.CivicAddress =  StreetNumber + " " + Street;
				addresses.Add(address);
			}
			// The status is returned even when the results list is empty, so callers should check
			// it first.
			return geodoceResp.status;
		}
	}

	public class GeocodingAddressComponent
	{
		public string short_name;
		public string long_name;
		public string[] postcode_localities;
		public string[] types;

	}

	public class GeocodingGeometry
	{
		public GeocodingPoint location;
		public GeocodeLocationType location_type;
		public GeocodingRect viewport;
		public GeocodingRect bounds;
	}

	public class GeocodingRect
	{
		public GeocodingPoint northeast;
		public GeocodingPoint southwest;
	}

	public class GeocodingPoint
	{
		public double lat;
		public double lng;
	}

	public class GeocodingResult
	{
		public string[] types;
		public string formated_address;
		public GeocodingAddressComponent[] address_components;
		public bool partial_match;
		public GeocodingGeometry geometry;
		public string place_id;
	}

	public class GeocodeResponse
	{
		public GeocodeResponseStatus status;
		public GeocodingResult[] results;
	}

	/// <summary>
	/// Flat address built from one geocoding result. Fields not found among the components stay
	/// null.
	/// </summary>
	public class JCAddress
    {
		public string Country;
		public string ABCountry; // Abbreviation for the country
		public string CivicAddress;
		public string City;
		public string PostalCode;
		public string Division;//state
		public string ABDivision;
	}

}
