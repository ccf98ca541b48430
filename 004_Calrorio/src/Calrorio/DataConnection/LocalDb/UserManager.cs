/*
 * Polls the active user's data through the user provider from Update. A base refresh runs every
 * intervalBase seconds, and an extra refresh starts once the subscription is within
 * intervalExamineExpiration seconds of expiring. The refreshing flag allows only one refresh chain
 * at a time and is cleared in OnRefreshed after the provider reports back. An expiration refresh
 * repeats every intervalOnExpiration seconds through a coroutine until intervalExamineExpiration
 * seconds have passed since the captured expiration time.
 */
using System.Collections;
using System.Collections.Generic;
using Calrorio.DataConnection.LocalDb;
using UnityEngine;

namespace Calrorio.DataConnection.LocalDb
{
    public class UserManager : MonoBehaviour
    {
        /// <summary>
        /// All three intervals are in seconds.
        /// </summary>
        public float intervalBase = 180f;
        public float intervalOnExpiration = 10f;
        public float intervalExamineExpiration = 60f;
        public enum RefreshType { Base, OnExpiration }
        
        /// <summary>
        /// Real time of the last finished refresh. It starts at zero, so the first base refresh
        /// comes once realtimeSinceStartup passes intervalBase.
        /// </summary>
        private float lastBase;
        private bool refreshing;

        void Start()
        {
            refreshing = false;
        }

        private System.DateTime? GetExpiration (Calrorio.DataConnection.Model.User user) {
            if (user == null) return null;
            if (user.subscription == null) return null;
            return user.subscription.expirationTime;
        }

        void Update()
        {
            if (refreshing) return;

            var activeUser = DatabaseTables.userProvider.GetActiveUser();
            if (activeUser == null) return;
            
            //  On expiration refresh
            var expiration = GetExpiration(activeUser);

            if (expiration != null)
            {
                var timeStamp = System.DateTime.UtcNow.AddSeconds(intervalExamineExpiration);
                // True from intervalExamineExpiration seconds before expiry onward; e.g. with an
                // expiry of 12:00:00 and 60 seconds, from 11:59:00.
                var isExpired = timeStamp > expiration.Value;

                if (isExpired)
                {
                    Refresh(expiration.Value, RefreshType.OnExpiration);
                }    
            }

            // Base refresh
            if (Time.realtimeSinceStartup > lastBase + intervalBase)
            {
                // If an expiration refresh just started, refreshing is already set, so this call
                // returns at once.
                Refresh(null, RefreshType.Base);    
            }


        }

        void Refresh(System.DateTime? expirationTime, RefreshType refreshType)
        {
            if (refreshing) return;

            // Stays true until the provider calls back into OnRefreshed.
            refreshing = true;
            DatabaseTables.userProvider.RefreshTable(
            (state) =>
            {
                OnRefreshed(state, expirationTime, refreshType);
            }, true);
            Debug.Log("[USERMANAGER REFRESH] " + refreshType.ToString());
        }

        IEnumerator RefreshExpired (System.DateTime? expirationTime, RefreshType refreshType)
        {

            yield return new WaitForSeconds(intervalOnExpiration);
            
            DatabaseTables.userProvider.RefreshTable(
            (state) =>
            {
                OnRefreshed(state, expirationTime, refreshType);
            }, true);
            Debug.Log("[USERMANAGER REFRESH] Expired " + refreshType.ToString() + expirationTime.Value.ToString("yyyy.MM.dd. HH:mm:ss"));
        }
        void OnRefreshed (TableState state, System.DateTime? expirationTime, RefreshType refreshType)
        {
            if (refreshType == RefreshType.Base)
            {
                lastBase = Time.realtimeSinceStartup;
                refreshing = false;
                return;
            }

            if (refreshType == RefreshType.OnExpiration)
            {
                lastBase = Time.realtimeSinceStartup;

                if (expirationTime != null)
                {
                    // Continuing the example, retries run every intervalOnExpiration (10) seconds
                    // until 12:01:00. They use the expiration captured at the start, not the
                    // refreshed value.
                    if (System.DateTime.UtcNow < expirationTime.Value.AddSeconds(intervalExamineExpiration))
                    {
                        // refreshing stays true through the wait, so Update starts no other
                        // refresh meanwhile.
                        StartCoroutine(RefreshExpired(expirationTime, RefreshType.OnExpiration));
                        return;
                    }
                }

                refreshing = false;
                return;
            }

            lastBase = Time.realtimeSinceStartup;
            refreshing = false;
        }
    }
}
