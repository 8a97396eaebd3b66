/*
 * Sends encrypted analytics events over UDP to a configured server. OnEnable needs a server, a
 * product id and an encryption key. With these it builds the AES helper, loads or creates a
 * persistent connect id, draws a random 64-bit session id, resolves the server name and connects a
 * UdpClient. AnalyticsEvent formats one pipe-delimited record with those ids, the time, platform
 * and version, appends a zero byte, encrypts it and sends it as one datagram. Until OnEnable
 * completes, m_Configuration is null and AnalyticsEvent throws when it reads the connect id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

[CreateAssetMenu(fileName = "NewConnectService", menuName = "Weldalia/Connect Service", order = 1020)]
public class FyConnectServiceAsset : ScriptableObject
{
    [Serializable]
    private class Configuration
    {
        public string m_ConnectId;
    }

    [Serializable]
    private class Job
    {
        public ulong m_JobId;
        public uint m_Marker;
        public string m_Info = string.Empty;
        public uint m_Count = 1;
        public ulong[] m_Flags = new ulong[16];
    }

    [SerializeField]
    private string m_Server = "localhost";

    [SerializeField]
    private int m_Port = 7777;

    [SerializeField, FyPassword]
    private string m_EncryptionKey = String.Empty;

    [SerializeField]
    private string m_ProductId;

    [SerializeField, FySeparator("Packet Testing")]
    public string m_PacketData;
    [FyExecute("SendTestPacket")]
    public bool m_SendPacket;


    private IPEndPoint m_hServerEndPoint;
    private FyAES m_hAES;
    private UdpClient m_hClient = new UdpClient();
    private byte[] m_aPacketBytes = new byte[MAX_PACKET_SIZE];
    private ulong m_SessionId;
    private Configuration m_Configuration;
    private Dictionary<ulong,Job> m_Jobs = new Dictionary<ulong, Job>();

    void Reset()
    {
        // Unity calls Reset when the asset is created or reset in the editor, so the product id
        // defaults to the application identifier.
        m_ProductId = Application.identifier;
    }

    void OnEnable()
    {
        if (string.IsNullOrEmpty(m_Server))
        {
            return;
        }

        if (string.IsNullOrEmpty(m_ProductId))
        {
            return;
        }

        if (string.IsNullOrEmpty(m_EncryptionKey))
        {
            return;
        }

        m_hAES = new FyAES(m_EncryptionKey);

        ConfigurationInitialize();

        // Eight random bytes from the cryptographic generator become a new session id on each
        // enable.
        byte[] aSessionIdBuffer = new byte[8];
        using (RandomNumberGenerator kRandom = RandomNumberGenerator.Create())
        {
            kRandom.GetBytes(aSessionIdBuffer);
        }

        m_SessionId = BitConverter.ToUInt64(aSessionIdBuffer, 0);

        IPAddress[] aAddresses = Dns.GetHostAddresses(m_Server);

        if (aAddresses.Length == 0)
        {
            UnityEngine.Debug.LogError("FyConnectService server could not be resolved!");
            return;
        }

        // The log text names the first address in quotes and any others in brackets; for example,
        // addresses A, B and C give 'A' [B, C].
        string sOutputMessage = "'" + aAddresses[0] + "'";
        if (aAddresses.Length > 1)
        {
            sOutputMessage += " [";
            
            for (int ii = 1; ii < aAddresses.Length; ++ii)
            {
                if (ii != 1)
                {
                    sOutputMessage += ", ";
                }

                sOutputMessage += aAddresses[ii];
            }
            
            sOutputMessage += "]";
        }

        // Only the first resolved address is kept as the endpoint.
        m_hServerEndPoint = new IPEndPoint(aAddresses[0], m_Port);

        m_hClient = new UdpClient();

        // Only pickup received packets for the remaining 1 ms of the Update loop
        m_hClient.Client.ReceiveTimeout = 1;
        // Connect resolves m_Server again by name; after this call, Send needs no endpoint
        // argument.
        m_hClient.Connect(m_Server, m_Port);

        UnityEngine.Debug.Log("FyConnectService is connected to " + sOutputMessage);
    }

    public static int MAX_PACKET_SIZE = 1500;

    public bool AnalyticsEvent(string sParameters)
    {
        // The timestamp is the UTC DateTime's ToBinary value written as a decimal integer.
        string sTime = DateTime.UtcNow.ToBinary().ToString();
        string sDevice = String.Empty;
        string sResult =
            String.Format("ANALYTICS|EVENT|Product:{0}|User:{1}|Session:{2}|Time:{3}|Platform:{4}|Device:{5}|Version:{6}|{7}",
                m_ProductId, m_Configuration.m_ConnectId, m_SessionId,
                sTime, Application.platform, sDevice, Application.version, sParameters);

        int nByteStart = 0;
        // Leaves room for the IV and the trailing zero byte: with 1500 bytes and an IV of n bytes,
        // the text may hold at most 1499 - n characters.
        int nByteEnd = MAX_PACKET_SIZE - FyAES.IV_SIZE - 1;

        if (sResult.Length > nByteEnd)
        {
            UnityEngine.Debug.LogError("FyConnect: Analytics data would exceeed maximum packet size: " + sResult.Length + "/" + MAX_PACKET_SIZE);
            return false;
        }

        // ASCII encoding writes one byte per character, so the character count checked above
        // equals the byte count.
        int nUsedBytes = Encoding.ASCII.GetBytes(sResult, nByteStart, sResult.Length, m_aPacketBytes, nByteStart);
        // A zero terminator follows the text and is counted in the length passed to Encrypt.
        m_aPacketBytes[nUsedBytes++] = 0;
        // The encrypted output is a new array, so the packet buffer keeps its full size.
        byte[] aEncryptedBytes = m_hAES.Encrypt(m_aPacketBytes, 0, nUsedBytes);

        // Reports success when Send returns a positive byte count.
        return m_hClient.Send(aEncryptedBytes, aEncryptedBytes.Length) > 0;
    }

    public bool Receive()
    {
        // Waits up to the 1 ms receive timeout for one datagram and discards its contents; a
        // timeout surfaces from UdpClient as a SocketException.
        m_hClient.Receive(ref m_hServerEndPoint);
        return true;
    }

    private void ConfigurationInitialize()
    {
        string sDirPath = Path.Combine(Application.persistentDataPath, "FyConnect");
        string sFilePath = Path.Combine(sDirPath, "Configuration.json");
        if (File.Exists(sFilePath))
        {
            string sConfigurationText = File.ReadAllText(sFilePath);
            m_Configuration = JsonUtility.FromJson<Configuration>(sConfigurationText);
        }
        else
        {
            m_Configuration = new Configuration();
            // The id is a new GUID without dashes, written once and read back on later runs, so it
            // stays the same until the file is deleted.
            m_Configuration.m_ConnectId = Guid.NewGuid().ToString().Replace("-", String.Empty);
            string sConfigurationText = JsonUtility.ToJson(m_Configuration);
            Directory.CreateDirectory(sDirPath);
            File.WriteAllText(sFilePath, sConfigurationText);
            UnityEngine.Debug.Log("Generated FyConnect settings: " + m_Configuration.m_ConnectId);
        }
    }

    private void JobsLoadPending()
    {
        string sDirPath = Path.Combine(Application.persistentDataPath, "FyConnect");
        string sFilePath = Path.Combine(sDirPath, "Jobs.json");
        if (File.Exists(sFilePath))
        {
            string sJobsText = File.ReadAllText(sFilePath);
            m_Jobs = JsonUtility.FromJson<Dictionary<ulong,Job>>(sJobsText);
        }
    }

    private void JobsResend()
    {
        foreach (Job kJob in m_Jobs.Values)
        {
        }
    }
}
