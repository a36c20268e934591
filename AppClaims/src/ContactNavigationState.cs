/*
 * Carries a contact of any type T between steps, together with a PaymentMode position, a person id
 * and a flag; each member is a plain read-write property with no checks, so null contacts and zero
 * ids pass through unchanged.
 */
namespace App.Claims;

public sealed class ContactNavigationState<T>
{
    private PaymentMode _contactPosition;

    private T _contact;

    private long _personId;

    /// <summary>
    /// Starts true, so a fresh instance reports this until a caller clears it.
    /// </summary>
    private bool _isNavigatedFromManageContact = true;

    public PaymentMode ContactPosition
    {
        get
        {
            return _contactPosition;
        }
        set
        {
            _contactPosition = value;
        }
    }

    public T Contact
    {
        get
        {
            return _contact;
        }
        set
        {
            _contact = value;
        }
    }

    public long PersonId
    {
        get
        {
            return _personId;
        }
        set
        {
            _personId = value;
        }
    }

    public bool IsNavigatedFromManageContact
    {
        get
        {
            return _isNavigatedFromManageContact;
        }
        set
        {
            _isNavigatedFromManageContact = value;
        }
    }
}
