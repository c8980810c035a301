/*
 * Checks that BinaryValue reads a bit of a hex string counted from the right, giving false when
 * out of range or empty. It also checks when SyncPersistenceExceptionParams asks for an exception
 * over its counts.
 */
using PelviDor.Mobile.Libraries.CustomExceptions;
using PelviDor.Mobile.Libraries.Utilities;
using Xunit;

namespace Libraries.Tests.Libraries
{
    public class HexConditionsAndSyncCountsTests
    {
        [Theory]
        [InlineData("1F", 4, true)]     // 0001 1111: bit 4 is the lowest bit of "1"
        [InlineData("81", 4, false)]    // each digit is four bits: 1000 0001
        [InlineData("8", 3, true)]
        [InlineData("8", 9, false)]     // past the end
        [InlineData("", 0, false)]
        public void HexConditionBitsAreReadFromTheRight(string hex, int bit, bool expected)
        {
            Assert.Equal(expected, hex.BinaryValue(bit));
        }

        [Fact]
        public void SyncCountsMismatchAsksForAnException()
        {
            var counts = new SyncPersistenceExceptionParams { SyncDeletes = 3 };
            counts.PersistedDeletes.Add(System.Guid.NewGuid());
            counts.ExcludedDeletes.Add(System.Guid.NewGuid());
            // Three sync deletes against one persisted and one excluded don't add up; a second
            // persisted delete makes 2 + 1 = 3, and no exception is asked for.
            Assert.True(counts.MustCreateException());

            counts.PersistedDeletes.Add(System.Guid.NewGuid());
            Assert.False(counts.MustCreateException());
            Assert.StartsWith("m;SD:3;PD:2;EXD:1;SI:0", new SyncPersistenceException("m", counts).Message);
        }
    }
}
