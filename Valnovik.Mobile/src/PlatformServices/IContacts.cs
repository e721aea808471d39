/*
 * Platform contact access with a permission state, where Unknown is the enum default. Contacts
 * arrive through a callback that passes a flag and a list.
 */
using System;
using System.Collections.Generic;

namespace Valnovik.Mobile.PlatformServices
{
    public enum ContactPermissionStatus
    {
        Unknown,
        Allowed,
        Denied,
    }

    public interface IContacts
    {
        ContactPermissionStatus PermissionStatus { get; }
        void GetContacts(Action<bool, IReadOnlyList<Contact>> onComplete);
    }
}
