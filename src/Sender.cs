/*
 * Looks up a NetworkTransmitter among this object's children, sends three zero bytes to clients
 * under transmission id 0, and logs fragment arrival, completed receipt and completed sending.
 */
using UnityEngine;

public class Sender : MonoBehaviour {
    private NetworkTransmitter transmiter;

    public Sender() {
    }

    public void Send() {
        // The lookup result is cached in the field, and the search is retried on each call while
        // no transmitter has been found.
        if (transmiter == null) {
            transmiter = GetComponentInChildren<NetworkTransmitter>();
        }

        if (transmiter != null) {
            transmiter.SendBytesToClients(0, new byte[3]);
            // The handlers are attached on every call that finds a transmitter, after the send has
            // been started.
            transmiter.OnDataComepletelySent += Transmiter_OnDataComepletelySent;
            transmiter.OnDataCompletelyReceived += Transmiter_OnDataCompletelyReceived;
            transmiter.OnDataFragmentReceived += Transmiter_OnDataFragmentReceived;
        }
    }

    private void Transmiter_OnDataFragmentReceived(int transmissionId, byte[] data) {
        Debug.Log("Fragment");
    }
    private void Transmiter_OnDataCompletelyReceived(int transmissionId, byte[] data) {
        Debug.Log("Data Received");
    }
    private void Transmiter_OnDataComepletelySent(int transmissionId, byte[] data) {
        Debug.Log("All Data Send");
    }

    void Update() {

    }
}
