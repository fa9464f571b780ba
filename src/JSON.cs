/*
 * Extends HttpManager with callback types that deliver responses parsed as JSONObject, plus static
 * settings for dummy data, encryption and retries.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

public class JSON : HttpManager
{
    private static bool userDummyData = false;
    public static Action<CallbackJSON> retryFunction = null;

    public static bool useEncrypt = true;
    public delegate void CallbackJSON(HttpStatus httpStatus, JSONObject data);
    public delegate void CallbackJSONDetail(HttpStatus status, string text, string url, CallbackJSON callback);
}
