/*
 * Builder subclass for Places photo metadata. Only the string overload of A produces a builder,
 * which it gets from PhotoMetadata.InvokeBuilder.
 */
using Google.Places;
using System;
using static Google.Places.PhotoMetadata;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.AuxiliaryClasses
{
    public class PhotoMetadataBuilder : Builder
    {
        public PhotoMetadataBuilder() : base()
        {
        }

        /// <summary>
        /// Building from this instance is not supported and always throws NotSupportedException.
        /// </summary>
        public override PhotoMetadata A()
        {
            throw new NotSupportedException();
        }

        public override Builder A(string p0)
        {
            return PhotoMetadata.InvokeBuilder(p0);
        }

        public override Builder SetAttributions(string p0)
        {
            return SetAttributions(p0);
        }

        public override Builder SetHeight(int p0)
        {
            return SetHeight(p0);
        }

        public override Builder SetWidth(int p0)
        {
            return SetWidth(p0);
        }
    }
}
