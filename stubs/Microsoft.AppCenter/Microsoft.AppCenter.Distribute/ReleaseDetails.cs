// Stand-in for App Center Distribute written for this project: what a release offers.
using System;

namespace Microsoft.AppCenter.Distribute
{
    public class ReleaseDetails
    {
        public string ShortVersion { get; internal set; }

        public int Version { get; internal set; }

        public Uri ReleaseNotesUrl { get; internal set; }
    }
}
