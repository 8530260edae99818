/*
 * Holds the device id, login state and refresh token, with every field read and written under one
 * lock. The DeviceId, IsLoggedIn, LoggedInUser and RefreshToken setters go through SetProperty.
 * SetProperty compares and stores the value under the lock, and raises PropertyChanged after
 * releasing it, only when the value actually changed. LastLoggedInUser is written directly and
 * raises no event. Each non-null LoggedInUser is copied into LastLoggedInUser, so it survives when
 * LoggedInUser is set back to null.
 */
using Microsoft.AppCenter.Crashes;
using LanvoTro.UI.Platforms.Android;
using log4net;
using System;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using BrateRel.Shared.Core;

namespace LanvoTro.UI.Models
{
    [Serializable]
    public class LanvoTroSettings : BaseModel, ILanvoTroSettings
    {
        /// <summary>
        /// One lock guards all five fields, and PropertyChanged handlers are invoked only after it
        /// is released.
        /// </summary>
        private readonly object m_Mutex = new object();

        private Guid   m_DeviceId;
        private bool   m_IsLoggedIn;
        private string m_LoggedInUser;
        private string m_LastLoggedInUser;
        private string m_RefreshToken;

        #region Public Properties

        public Guid DeviceId
        {
            get
            {
                lock(m_Mutex)
                {
                    return m_DeviceId;
                }
            }
            set => SetProperty(ref m_DeviceId, value);
        }

        /// <summary>
        /// Left out of the saved settings (Newtonsoft.Json ignores it).
        /// </summary>
        [JsonIgnore]
        public bool IsLoggedIn
        {
            get
            {
                // ReSharper disable once InconsistentlySynchronizedField
                lock (m_Mutex)
                {
                    return m_IsLoggedIn;
                }
            }
            set => SetProperty(ref m_IsLoggedIn, value);
        }

        public string LoggedInUser
        {
            get
            {
                // ReSharper disable once InconsistentlySynchronizedField
                lock (m_Mutex)
                {
                    return m_LoggedInUser;
                }
            }
            set
            {
                if (value != null)
                {
                    // This runs before LoggedInUser is stored, and null is skipped: setting "u1"
                    // and then null leaves LastLoggedInUser as "u1".
                    LastLoggedInUser = value;
                }

                SetProperty(ref m_LoggedInUser, value);
            }
        }

        public string LastLoggedInUser
        {
            get
            {
                // ReSharper disable once InconsistentlySynchronizedField
                lock (m_Mutex)
                {
                    return m_LastLoggedInUser;
                }
            }
            set
            {
                // A plain write under the lock with no equality check and no PropertyChanged,
                // unlike the other setters.
                lock(m_Mutex)
                {
                    m_LastLoggedInUser = value;
                }
            }
        }

        public string RefreshToken
        {
            get
            {
                lock (m_Mutex)
                {
                    return m_RefreshToken;
                }
            }
            set => SetProperty(ref m_RefreshToken, value);
        }

        #endregion Public Properties

        #region Protected Methods

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            lock(m_Mutex)
            {
                // The static Equals handles nulls and boxed values, so null over null or an
                // unchanged Guid returns false without raising an event.
                if(Equals(storage, value))
                {
                    return false;
                }

                storage = value;
            }
            
            // Raised after the lock is released. The name is the calling setter's property name,
            // supplied by CallerMemberName.
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

        #endregion

        #region Events

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion Events
    }
}
