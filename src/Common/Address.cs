/*
 * Holds postal and contact details as eight string properties. Each property is backed by its own
 * field and written through SetProperty, so a listener hears about each change by property name.
 */
using Common.Data.Helpers;

namespace Common.Data.Common
{
    /// <summary>
    /// Postal and contact details; every property raises change notification.
    /// </summary>
    public class Address : ObservableData
    {
        /// <summary>
        /// Each field is null until its property is set.
        /// </summary>
        private string m_address1;
        private string m_address2;
        private string m_zipCode;
        private string m_city;
        private string m_state;
        private string m_homePhone;
        private string m_mobilePhone;
        private string m_email;

        public string Address1
        {
            get { return m_address1; }
            // None of these setters checks a read-only flag, unlike the setters of the audiometry
            // point.
            set { SetProperty(value, ref m_address1); }
        }

        public string Address2
        {
            get { return m_address2; }
            set { SetProperty(value, ref m_address2); }
        }

        public string ZipCode
        {
            get { return m_zipCode; }
            set { SetProperty(value, ref m_zipCode); }
        }

        public string City
        {
            get { return m_city; }
            set { SetProperty(value, ref m_city); }
        }

        public string State
        {
            get { return m_state; }
            set { SetProperty(value, ref m_state); }
        }

        public string HomePhone
        {
            get { return m_homePhone; }
            set { SetProperty(value, ref m_homePhone); }
        }

        public string MobilePhone
        {
            get { return m_mobilePhone; }
            set { SetProperty(value, ref m_mobilePhone); }
        }

        public string Email
        {
            get { return m_email; }
            set { SetProperty(value, ref m_email); }
        }
    }
}
