using System.Collections.Generic;
using System.Globalization;
using JalvaNex.Plugins.Converters.Core.Visibility;
using JalvaNex.Plugins.Converters.Core.Visibility.Enums;
using Xunit;

namespace Plugins.Tests
{
    public class VisibilityConverterTests
    {
        [Fact]
        public void Visibility_follows_the_bound_value()
        {
            Assert.Equal(VisibilityTypeEnum.Visible, new Bool2VisibilityValueConverter().ConvertToVisibility(true, null, CultureInfo.InvariantCulture));
            Assert.Equal(VisibilityTypeEnum.Collapsed, new Bool2VisibilityValueConverter().ConvertToVisibility("true", null, CultureInfo.InvariantCulture));
            Assert.Equal(VisibilityTypeEnum.Collapsed, new Bool2InvertedVisibilityValueConverter().ConvertToVisibility(true, null, CultureInfo.InvariantCulture));
            Assert.Equal(VisibilityTypeEnum.Visible, new String2VisibilityValueConverter().ConvertToVisibility(" ", null, CultureInfo.InvariantCulture));
            Assert.Equal(VisibilityTypeEnum.Collapsed, new String2VisibilityValueConverter().ConvertToVisibility("", null, CultureInfo.InvariantCulture));
            Assert.Equal(VisibilityTypeEnum.Collapsed, new ListCount2VisibilityValueConverter().ConvertToVisibility(new List<int>(), null, CultureInfo.InvariantCulture));
            Assert.Equal(VisibilityTypeEnum.Collapsed, new ListCount2VisibilityInverterValueConverter().ConvertToVisibility(new List<int> { 1 }, null, CultureInfo.InvariantCulture));
        }
    }
}
