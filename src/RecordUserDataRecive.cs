/*
 * Fetches one recorded player's data over HTTP. Initialize copies the country code and nickname
 * from a NetworkDataInfo into a new RecordUserData, then sends a GET to the info's URL. A 200
 * response stores the body bytes and raises OnRecive with this instance, if the data is non-null
 * and someone subscribed. A null or non-200 response ends silently, so OnRecive is not raised.
 */
using System;
using BestHTTP;
using UnityEngine;

public class RecordUserDataRecive
{
    public event Action<RecordUserDataRecive> OnRecive;

    private string userName;
    private string countryCode;
    private byte[] data;
    private RecordUserData recordData;

    public RecordUserData RecordData
    {
        get { return this.recordData; }
    }

    /// <summary>
    /// Reads recordData.data, so it assumes recordData exists; Initialize creates it before any
    /// request is sent.
    /// </summary>
    private bool Check
    {
        get
        {
            return this.recordData.data != null;
        }
    }

    public void Initialize(NetworkDataInfo info)
    {
        // A null info does nothing, so RecordData stays null and no request is made.
        if (null != info)
        {
            this.recordData = new RecordUserData();
            this.recordData.countryCode = info.countryCode;
            this.recordData.userName = info.nickname;
            LLNetworkManager.SendGETRequest(info.url, null, this.OnGetDataRequestToken);
        }
     }

    private void OnGetDataRequestToken(HTTPResponse response)
    {
        if (null != response && 200 == response.StatusCode)
        {
            CustomDebug.Log("OnGetDataRequestToken");
            this.recordData.data = response.Data;
            if (this.Check && null != this.OnRecive)
            {
                this.OnRecive(this);
            }
        }
    }

    private void OnGetNicknameRequestToken(HTTPResponse response)
    {
        if (null != response && 200 == response.StatusCode)
        {
            // Parses a JSON user record and overwrites the name and country, using "NoName" or
            // "unknown" when a field is empty. It raises OnRecive only if the body data has
            // already been stored.
            NetworkUserData userData = JsonUtility.FromJson<NetworkUserData>(response.DataAsText);
            CustomDebug.Log("!!!!!!!!!!!!!!!!!!!!!!1response.DataAsText " + response.DataAsText);
            if (null != userData)
            {
                this.recordData.userName = !string.IsNullOrEmpty(userData.user.nickname_HR) ? userData.user.nickname_HR : "NoName";
                this.recordData.countryCode = !string.IsNullOrEmpty(userData.user.countryCode) ? userData.user.countryCode : "unknown";
                CustomDebug.Log("OnGetNicknameRequestToken" + this.recordData.userName);
                if (this.Check && null != this.OnRecive)
                {
                    this.OnRecive(this);
                }
            }
        }
     }
}
