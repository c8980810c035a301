/*
 * Plain data classes whose lower-case property names match the fields of a place search response.
 * A SearchResult holds a count and a list of features, and each feature carries an id, a type, a
 * property record with name, distance and location details, and a coordinate list.
 */
using System.Collections.Generic;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.AuxiliaryClasses.ResultsAPI
{
	public class SearchResult
	{
		public List<Feature> features { get; set; }
		public int count { get; set; }
	}

	public class Property
	{
		public int id { get; set; }
		public string name { get; set; }
		public string distance { get; set; }
		public string category { get; set; }
		public string subCategory { get; set; }
		public string city { get; set; }
		public string district { get; set; }
		public int id_geoname { get; set; }
		public string geom { get; set; }
	}

	public class Geometry
	{
		public List<double> coords { get; set; }
	}

	public class Feature
	{
		public string id { get; set; }
		public string type { get; set; }
		public Property properties { get; set; }
		public Geometry geometry { get; set; }
	}
}
