// Stand-in for app-store billing (the platform's in-app purchase service): no store is reached and
// nothing is charged. Every purchase answers unpaid and gives no receipt, unless a test's own call
// sets PayPurchases.
using System;
using PluginStandIns;
using UnityEngine;

namespace Billing
{
    public static class AppStoreBilling
    {
        /// <summary>Set only by a test's own call: purchases are then paid, each with a new receipt.</summary>
        public static bool PayPurchases { get; set; }

        /// <summary>Answers on a later frame: paid, and the receipt, or unpaid and null.</summary>
        public static void Purchase(string productId, Action<bool, string> onDone)
        {
            bool paid = PayPurchases;
            Debug.Log("[Billing] " + productId + (paid ? " paid" : " not paid"));
            string receipt = paid ? productId + ":" + Guid.NewGuid().ToString("N") : null;
            PluginDriver.Later(() => onDone(paid, receipt));
        }
    }
}
