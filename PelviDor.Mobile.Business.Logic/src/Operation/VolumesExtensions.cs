/*
 * Provides extension methods for volume lists. They read a volume's state as an enum, copy
 * receptor and state between lists matched by volume number, and pack volume numbers into a bitmap
 * byte array. In the bitmap, volume number n sets bit n-1. Bits are packed low bit first, and the
 * byte order is then reversed.
 */
namespace PelviDor.Mobile.Business.Logic.Operation
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	using Entities.Sync;

	using JalvaNex.Libraries.Utilities.Extensions;

	using PelviDor.Mobile.Business.Entities.Operation;

	using MvvmCross;
	using MvvmCross.Base;

	public static class VolumesExtensions
    {
		#region Private Parameters

		private static ServiceStateTypeEnumConverter _stateConverter = new ServiceStateTypeEnumConverter();
		private static readonly IMvxJsonConverter _jsonConverter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();

		#endregion

		#region Public Methods

		public static ServiceStateTypeEnum GetState(this Volume volume)
        {
			return (ServiceStateTypeEnum)_stateConverter.Parse(volume.State);
        }

        /// <summary>
        /// Changes target in place and returns that same list. A source volume with no matching
        /// number is added only when addToTarget is true, and only the first target match is
        /// updated.
        /// </summary>
        public static List<Volume> Merge(this List<Volume> target, List<Volume> source, bool addToTarget)
        {
            foreach (var originVolume in source)
            {
                var targetVolume = target.FirstOrDefault(v => v.Number == originVolume.Number);
                if (targetVolume != null)
                {
                    targetVolume.Receptor = originVolume.Receptor;
                    targetVolume.State = originVolume.State;
                }
                else if (addToTarget)
                {
                    target.Add(originVolume);
                }
            }
            return target;
        }

        public static List<Volume> Merge(this List<Volume> target, List<Volume> source)
        {
            return target.Merge(source, false);
        }

        public static byte[] GetBytes(this List<Volume> volumes)
        {
            if (volumes.IsNullOrEmpty())
            {
                return null;
            }
            var volumeNumbers = volumes.Select(v => v.Number);
            return volumeNumbers.GetBytes();
        }

        /// <summary>
        /// Numbers of zero or below are dropped, and duplicates set the same bit; if no number is
        /// left, the result is null. For example, numbers 1, 3 and 9 give a 9-bit array with bits
        /// 0, 2 and 8 set. That packs into bytes 5 and 1, which are returned reversed as 1 and 5.
        /// </summary>
        private static byte[] GetBytes(this IEnumerable<int> volumeNumbers)
        {
            var numbers = volumeNumbers.Where(v => v > 0).ToList();
            if (numbers.Count == 0)
            {
                return null;
            }
            var bits = new BitArray(numbers.Max(v => v));
            numbers.ForEach(v =>
            {
                bits[v - 1] = true;
            });
            var bytes = bits.GetByteArray();
            return bytes.Reverse().ToArray();
        }

        private static byte[] GetByteArray(this BitArray bits)
        {
            var ret = new byte[(int)System.Math.Ceiling((decimal)bits.Length / 8)];
            for (int i = 0; i < bits.Length; ++i)
            {
                if (bits[i])
                {
                    int pos = i / 8;
                    int offset = i % 8;

                    ret[pos] |= (byte)(1 << offset);
                }
            }

            return ret;
        }
        #endregion
    }
}
