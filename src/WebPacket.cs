/*
 * Holds one web request and its reply: key/value pairs are pushed into m_send, Serialize turns
 * them into a JSON string in m_data, and Encode can then rewrite m_data. On the way back the reply
 * is put in m_data with SetData, optionally run through Decode, and Deserialize parses it into
 * m_recv for haveKey, GetInt and GetString. m_data is the one string all these steps read and
 * overwrite, so their call order decides what it holds.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public class WebPacket
{
    // 보낼 버퍼
    private Dictionary<string, string> m_send = new Dictionary<string, string>();

    // 받은 버퍼
    private Dictionary<string, object> m_recv = new Dictionary<string, object>();

    // 보낸 데이터 전체
    private string m_data = string.Empty;

    public WebPacket()
    {
    }

    public WebPacket(string id)
    {
        // Seeds the send buffer with key id, so a later Push of id throws on the duplicate key.
        m_send.Add("id", id);
    }

    /// <summary>
    /// 데이터 얻기
    /// </summary>
    /// <returns></returns>
    public string GetData()
    {
        return m_data;
    }

    /// <summary>
    /// 데이터 올리기
    /// </summary>
    /// <param name="value"></param>
    public void SetData(string value)
    {
        m_data = value;
    }

    /// <summary>
    /// 보낼 패킷 버퍼
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, string> GetSendBuffer()
    {
        return m_send;
    }

    public void Serialize()
    {
        m_data = JsonFx.Json.JsonWriter.Serialize(m_send);
    }

    public void Deserialize()
    {
        m_recv = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(m_data);
    }

    public void Push(string key, string value)
    {
        // Dictionary.Add throws ArgumentException for a key already pushed.
        m_send.Add(key, value);
    }

    public bool haveKey(string key)
    {
        // Returns false both for a missing key and for a key whose parsed value is null.
        if (!m_recv.ContainsKey(key) || m_recv[key] == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 받은 정수형
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public int GetInt(string key)
    {
        // Goes through the value's string form, so a JSON number or a numeric string both parse; a
        // missing key throws KeyNotFoundException.
        return int.Parse(m_recv[key].ToString());
    }

    /// <summary>
    /// 받은 문자열
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public string GetString(string key)
    {
        // A missing key is logged and yields an empty string instead of throwing.
        if (m_recv.ContainsKey(key) == false)
        {
            Debug.LogError("not find key: " + key);
            return string.Empty;
        }

        return m_recv[key].ToString();
    }

    /// <summary>
    /// 패킷 암호화
    /// </summary>
    /// <param name="key"></param>
    public void Encode(string key)
    {
        StringBuilder stringBuilder = new StringBuilder(m_data.Length);
        {
            char c, keyChar;
            // Each character is XORed with the key character at its position modulo key length,
            // e.g. with a 4-character key, position 5 uses key[1].
            for (int i = 0; i < m_data.Length; i++)
            {
                keyChar = key[i % key.Length];
                c = (char)(m_data[i] ^ keyChar);
                stringBuilder.Append(c);
            }
        }

        // The result is Func.MD5Sum of the plain text followed by the XORed text, encoded as UTF-8
        // bytes in Base64.
        m_data = Func.MD5Sum(m_data) + Convert.ToBase64String(Encoding.UTF8.GetBytes(stringBuilder.ToString()));
    }

    /// <summary>
    /// 패킷 복원
    /// </summary>
    /// <param name="key"></param>
    public void Decode(string key)
    {
        // All of m_data is read as Base64, and each byte is XORed with the key character at the
        // byte's position, giving one char per byte.
        byte[] bytes = Convert.FromBase64String(m_data);

        StringBuilder stringBuilder = new StringBuilder(256);
        {
            char c, keyChar;
            for (int i = 0; i < bytes.Length; i++)
            {
                keyChar = key[i % key.Length];
                c = (char)(bytes[i] ^ keyChar);

                stringBuilder.Append(c);
            }
        }

        m_data = stringBuilder.ToString();
    }
}
