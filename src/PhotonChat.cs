/*
 * Keeps a chat log that every client builds from the same RPCs: SendChatMessage broadcasts to all
 * clients, and each client's AddChatEntry formats the line by sender and type, appends it and
 * notifies ChatEntryCallback. The master client creates the networked object through GetInstance.
 * On other clients Instance stays null until that object arrives, when its Awake sets Instance and
 * fires InstanceCallback.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhotonChat : MonoBehaviour
{
    public static PhotonChat Instance;
    private PhotonView PhotonV;

    public delegate void SimpleDelegate();
    public static SimpleDelegate InstanceCallback;
    public delegate void StringDelegate(string s);
    public StringDelegate ChatEntryCallback;

    private List<string> ChatEntries = new List<string>();

    public enum TypeMessage {
        Message,
        PositiveEvent,
        NegativeEvent
    };

    void Awake() {
        Instance = this;
        PhotonV = GetComponent<PhotonView>();
        if (InstanceCallback != null) InstanceCallback();
    }

    [RPC]
    void AddChatEntry(string message, int _typeId, PhotonMessageInfo info) {
        // An out-of-range id falls through every branch, so an empty string is still appended and
        // passed to the callback.
        TypeMessage type = (TypeMessage)_typeId;

        string result = string.Empty;
        if (type == TypeMessage.Message) {
            if (info.sender.isMasterClient) {
                result = "[FF9900]"+string.Format("{0}: {1}", info.sender.name, message) + "[-]";
            } else {
                result = string.Format("{0}: {1}", info.sender.name, message);
            }
        } else if (type == TypeMessage.NegativeEvent) {
            result = "[FF0000]" + message + "[-]";
        }
        else if (type == TypeMessage.PositiveEvent)
        {
            result = "[33CC00]" + message + "[-]";
        }
        ChatEntries.Add(result);
        if (ChatEntryCallback != null) ChatEntryCallback(result);
    }

    public List<string> GetChatEntries() {
        return ChatEntries;
    }

    public static PhotonChat GetInstance() {
        if (Instance == null && PhotonNetwork.isMasterClient) {
            Instance = PhotonNetwork.Instantiate("Prefabs/Photon/PhotonChat", Vector3.zero, Quaternion.identity, 0).GetComponent<PhotonChat>();
        }
        return Instance;
    }

    /// <summary>
    /// Plain messages can come from any client. Event messages are sent only by the master client
    /// and are silently dropped on other clients.
    /// </summary>
    public void SendChatMessage(string message, TypeMessage _type) {
        if(_type == TypeMessage.Message){
            PhotonV.RPC("AddChatEntry", PhotonTargets.All, message, (int)_type);
        }else{
            if(PhotonNetwork.isMasterClient){
                PhotonV.RPC("AddChatEntry", PhotonTargets.All, message, (int)_type);
            }
        }
    }
}
