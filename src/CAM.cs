/*
 * Unity component that registers itself as a static instance on Start and keeps a copy of the most
 * recent custom event's data, keyed by string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CAM : MonoBehaviour {
    private Dictionary<string, object> _data = new Dictionary<string, object>();

    public CAM() {}

    public static CAM inst = null;

    void Start() {
        // The static instance stays null until Start runs.
        inst = this;
    }

    void Update() {
    }

    public void SendIAPEvent(string productID, decimal price, string currency, string receipt, string sig) {
    }

    public void SendCustomEvent(string eventName, Hashtable eventData) {
        // Cleared first so only the latest event's entries remain; null eventData leaves it empty.
        _data.Clear();
        if (eventData != null)
        {
            foreach (System.Collections.DictionaryEntry e in eventData)
            {
                // Keys become strings, so two keys with the same ToString text make Add throw.
                _data.Add(e.Key.ToString(), e.Value);
            }
        }
    }
}
