// Stand-in for Parse.ParseFile (Parse Unity SDK): a file stored on the server, known by its URL.
using System;

namespace Parse
{
	public class ParseFile
	{
		/// <summary>Host/test constructor: a file already on the server at that URL (e.g. an asset bundle for WWW).</summary>
		public ParseFile(string name, Uri url) {
			Name = name;
			Url = url;
		}

		public string Name { get; private set; }

		public Uri Url { get; private set; }
	}
}
