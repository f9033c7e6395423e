/*
 * State of a PinControl, kept as a resource of its template: whether the navigation is pinned in
 * the layout and whether its popup is open. Changing IsPined calls UpdateTabVisualParent, which
 * PinControl sets to move its content between the pinned host and the popup.
 */
using System;
using Qualeria.Utilities;

namespace WPF.Navigation
{
    public class NavViewModel : NotifyObject
    {
        private bool _isPined;
        private bool _isOpen;

        public Action<bool> UpdateTabVisualParent { get; set; }

        public bool IsPined
        {
            get { return _isPined; }
            set
            {
                if (_isPined != value)
                {
                    _isPined = value;
                    RaisePropertyChanged(() => IsPined);
                    // A pinned navigation needs no popup.
                    IsOpen = false;
                    UpdateTabVisualParent?.Invoke(value);
                }
            }
        }

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                if (_isOpen != value)
                {
                    _isOpen = value;
                    RaisePropertyChanged(() => IsOpen);
                }
            }
        }
    }
}
