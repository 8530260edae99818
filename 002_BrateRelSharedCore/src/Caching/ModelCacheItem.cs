using System;
using System.Collections.Generic;
using Newtonsoft.Json;

using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core.Caching
{
    /// <summary>
    /// Cached wrapper that carries its own expiry time; all writes to item and expiry go through
    /// lock( this ).
    /// </summary>
    public class ModelCacheItem<TItem> : BaseModel , IExpiringModel
        where TItem : BaseModel
    {
        #region Constructors

        public ModelCacheItem()
        {
            // A default item still gets an expiry, 5 seconds from now, so IsExpired is always
            // meaningful.
            UpdateItem(default, null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelCacheItem{TItem}"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="cacheTime">The cache time.</param>
        public ModelCacheItem(TItem item, TimeSpan? cacheTime = default)
        {
            UpdateItem(item, cacheTime);
        }
        #endregion
        #region Public Properties

        private TItem m_Item;

        /// <summary>
        /// Gets the item.
        /// </summary>
        /// <value>
        /// The item.
        /// </value>
        [CanBeNull]
        public TItem Item
        {
            get
            {
                return m_Item;
            }
        }

        private DateTime m_ExpirationDate;

        /// <summary>
        /// Gets the expiration date.
        /// </summary>
        /// <value>
        /// The expiration date.
        /// </value>
        public DateTime ExpirationDate
        {
            get
            {
                return m_ExpirationDate;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is expired.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is expired; otherwise, <c>false</c>.
        /// </value>
        public bool IsExpired
        {
            get
            {
                // Read without the lock; a concurrent UpdateItem may be seen a moment late.
                return m_ExpirationDate < DateTime.UtcNow;
            }
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            string retval;
            lock( this )
            {
                retval = base.ToString();
            }

            return retval;
        }

        #endregion

        [CanBeNull]
        public TItem GetItemIfNotExpired()
        {
            TItem result = default(TItem);
            lock( this )
            {
                // Inclusive check, the item is still returned at the exact expiry instant, while
                // IsExpired reports false at the same moment.
                if( DateTime.UtcNow <= m_ExpirationDate )
                {
                    result = Item;
                }
            }

            return result;
        }

        public void ExpireItem( bool removeItem = false)
        {
            lock(this)
            {
                // Set 5 seconds in the past so IsExpired and GetItemIfNotExpired both see it as
                // expired straight away.
                m_ExpirationDate = DateTime.UtcNow.AddSeconds(-5);

                // By default the item is kept after expiry and stays readable through Item.
                if( removeItem )
                {
                    m_Item = default(TItem);
                }
            }
        }

        public void UpdateItem( TItem item, TimeSpan? cacheTime = default)
        {
            lock( this )
            {
                m_Item = item;

                // With no cache time the item lives only 5 seconds; for example UpdateItem(x) at
                // 12:00:00 UTC expires at 12:00:05.
                if( cacheTime.HasValue )
                {
                    m_ExpirationDate = DateTime.UtcNow.Add(cacheTime.Value);
                }
                else
                {
                    m_ExpirationDate = DateTime.UtcNow.AddSeconds(5);
                }
            }
        }
    }

    public sealed class ModelCollectionCacheItem<TModel> : BaseModel
    {
        public ICollection<TModel> Items { get; set; }
    }
}
