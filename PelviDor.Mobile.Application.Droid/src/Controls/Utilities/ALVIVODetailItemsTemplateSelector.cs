/*
 * Maps detail items to RecyclerView layouts by their type. The layout resource id of each item is
 * used directly as its view type, so GetItemLayoutId just returns the number it is given.
 */
using Android.Views;
using PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Utilities
{
	public class ALVIVODetailItemsTemplateSelector : IMvxTemplateSelector
	{
		/// <summary>
		/// Fixed at 0: the getter returns 0 and the setter discards its value.
		/// </summary>
		public int ItemTemplateId
		{
			get { return 0; }
			set { }
		}

		public ALVIVODetailItemsTemplateSelector()
		{
		}

		public int GetItemViewType(object forItemObject)
		{
			// An item that is not a ALVIVODetailItem makes the cast throw.
			switch (((ALVIVODetailItem)forItemObject).Type)
			{
				case ALVIVODetailItemTypeEnum.Int:
					{
						return Resource.Layout.DetailItemInt;
					}

				case ALVIVODetailItemTypeEnum.Hyperlink:
					{
						return Resource.Layout.DetailItemHyperlink;
					}

                case ALVIVODetailItemTypeEnum.List:
					{
						return Resource.Layout.DetailItemList;
					}

				case ALVIVODetailItemTypeEnum.Coordinates:
					{
						return Resource.Layout.DetailItemCoordinates;
					}

                case ALVIVODetailItemTypeEnum.Datetime:
					{
						return Resource.Layout.DetailItemDateTime;
					}

				case ALVIVODetailItemTypeEnum.Barcode:
					{
						return Resource.Layout.DetailItemBarcode;
					}

                case ALVIVODetailItemTypeEnum.String:
					{
						return Resource.Layout.DetailItemString;
					}

				case ALVIVODetailItemTypeEnum.Boolean:
					{
						return Resource.Layout.DetailItemBoolean;
					}

				// Any enum value without its own case above falls back to the integer layout.
				default:
					{
						return Resource.Layout.DetailItemInt;
					}
			}
		}

		/// <summary>
		/// Because view types are layout ids, the type passed back by the RecyclerView is the
		/// layout to inflate.
		/// </summary>
		public int GetItemLayoutId(int fromViewType)
		{
			return fromViewType;
		}
	}
}
