/*
 * Models one titled list of relays split into GroupItem groups, keyed by message type so
 * InternalMessagesPresentation can find a subset by its key. Actions edit the grouped Relays
 * collection in place. RelaysFlatList copies every group's children into a new read-only list on
 * each read.
 */
using System.Collections.ObjectModel;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Logic.Common;
using JalvaNex.Libraries.Core.Models;
using System.Linq;

namespace PelviDor.Mobile.Presentation.Logic.Views.Relays
{
    public class RelaySubsetPresentation : Model
    {
        #region Properties
        string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged(() => Title);
                }
            }
        }

        MessageTypeEnum _key;
        public MessageTypeEnum Key
        {
            get { return _key; }
            set
            {
                if (_key != value)
                {
                    _key = value;
                    RaisePropertyChanged(() => Key);
                }
            }
        }

        bool _canCreateNew;
		public bool CanCreateNew
		{
			get { return _canCreateNew; }
			set
			{
				if (_canCreateNew != value)
				{
					_canCreateNew = value;
					RaisePropertyChanged(() => CanCreateNew);
				}
			}
		}

        ObservableCollection<GroupItem<RelayPresentation>> _relays;
        public ObservableCollection<GroupItem<RelayPresentation>> Relays
        {
            get { return _relays; }
            set
            {
                if (_relays != value)
                {
                    _relays = value;
                    RaisePropertyChanged(() => Relays);
                }
            }
        }

        public ReadOnlyCollection<RelayPresentation> RelaysFlatList
        {
            get
            {
                // ToList makes a snapshot, so callers may remove relays from groups while
                // iterating it; a null Relays would make SelectMany throw ArgumentNullException.
                return new ReadOnlyCollection<RelayPresentation>(_relays.SelectMany(r => r.ChildrenAsObservable).ToList());
            }
        }
        #endregion
    }
}
