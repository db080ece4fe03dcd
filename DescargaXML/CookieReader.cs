using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// The Cookie header of the WebBrowser control's session for a URL, HttpOnly cookies included, so
/// that WebClient downloads with that session. The browser control keeps its cookies in WinINet,
/// which is read here; null when there are none.
/// </summary>
public static class CookieReader
{
    private const int INTERNET_COOKIE_HTTPONLY = 0x00002000;

    [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool InternetGetCookieEx(string url, string cookieName, StringBuilder cookieData, ref int size, int flags, IntPtr reserved);

    public static string GetCookie(string url)
    {
        int size = 0;
        if (!InternetGetCookieEx(url, null, null, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero) || size <= 0)
            return null;

        StringBuilder cookies = new StringBuilder(size);
        if (!InternetGetCookieEx(url, null, cookies, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
            return null;

        return cookies.ToString();
    }
}
