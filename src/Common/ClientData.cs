/*
 * Holds one client's identity, demographic and bookkeeping record on top of the Address base.
 * Every property write goes through the inherited SetProperty helper, and Clone produces a
 * separate ClientData copy.
 */
using System;
using Newtonsoft.Json;
using Common.Data.Enums;
using Common.Interfaces.Enums;
using Common.Interfaces.Data;

namespace Common.Data.Common
{
	public class ClientData : Address, IClientData
	{
		/// <summary>
		/// Each new instance gets a fresh random Guid, so two newly built records never share one
		/// unless it is assigned afterwards.
		/// </summary>
		protected Guid m_guid = Guid.NewGuid();
		protected string m_firstName;
		protected string m_lastName;
		protected string m_middleName;
		protected Gender m_gender;
		/// <summary>
		/// Nullable, so an unknown birth date stays distinct from any real date.
		/// </summary>
		protected DateTime? m_dateOfBirth;
		protected string m_ssn;
		protected string m_number;
		protected int? m_clientId;
		protected string m_createdBy;
		/// <summary>
		/// Defaults to the local time at construction, not UTC, and new records also start active.
		/// </summary>
		protected DateTime m_createdDate = DateTime.Now;
		protected bool m_isActive = true;
		protected string m_physician;
		protected string m_comment;

		public Guid Guid
		{
			get { return m_guid; }
			set { SetProperty(value, ref m_guid); }
		}

		public string FirstName
		{
			get { return m_firstName; }
			set { SetProperty(value, ref m_firstName); }
		}

		public string LastName
		{
			get { return m_lastName; }
			set { SetProperty(value, ref m_lastName); }
		}

		public string MiddleName
		{
			get { return m_middleName; }
			set { SetProperty(value, ref m_middleName); }
		}

		public Gender Gender
		{
			get { return m_gender; }
			set { SetProperty(value, ref m_gender); }
		}

		public DateTime? DateOfBirth
		{
			get { return m_dateOfBirth; }
			set { SetProperty(value, ref m_dateOfBirth); }
		}

		public string Number
		{
			get { return m_number; }
			set { SetProperty(value, ref m_number); }
		}

		public string SSN
		{
			get { return m_ssn; }
			set { SetProperty(value, ref m_ssn); }
		}

		public string CreatedBy
		{
			get { return m_createdBy; }
			set { SetProperty(value, ref m_createdBy); }
		}

		public DateTime CreatedDate
		{
			get { return m_createdDate; }
			set { SetProperty(value, ref m_createdDate); }
		}

		public bool IsActive
		{
			get { return m_isActive; }
			set { SetProperty(value, ref m_isActive); }
		}

		public string Physician
		{
			get { return m_physician; }
			set { SetProperty(value, ref m_physician); }
		}

		public string Comment
		{
			get { return m_comment; }
			set { SetProperty(value, ref m_comment); }
		}

		public int? ClientId
		{
			get { return m_clientId; }
			set { SetProperty(value, ref m_clientId); }
		}

		/// <summary>
		/// Builds the copy by passing a new ClientData to a Clone overload that takes a target. The
		/// lock on this instance keeps out only code that also locks on it, not plain property
		/// writes.
		/// </summary>
		public IClientData Clone()
		{
			lock (this)
			{
				return this.Clone(new ClientData());
			}
		} 
	}
}
