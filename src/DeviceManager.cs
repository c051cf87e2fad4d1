/*
 * Reports platform and device facts to the app: an OS code, a phone-or-tablet guess from the
 * screen shape, and identifiers read from Unity's SystemInfo.
 */
using UnityEngine;

public enum ENUM_Device_Type
{
    Phone,
    Tablet,
}

public static class DeviceManager
{
    // 0001 : Android, 0002 : iOS, 0003 : PC
    public static string GetOSType()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android: return "0001";
            case RuntimePlatform.IPhonePlayer: return "0002";
            default: return "0003";
        }
    }

    // 화면 비율이 4:3 에 가까우면 태블릿
    public static ENUM_Device_Type GetDeviceType()
    {
        // Divides the long side by the short side, and Max(1, ...) guards against a zero
        // dimension. 2048x1536 gives 1.33 (Tablet), 1920x1080 gives 1.78 (Phone), and exactly 1.6
        // (16:10) counts as Phone.
        float ratio = (float)System.Math.Max(Screen.width, Screen.height) / System.Math.Max(1, System.Math.Min(Screen.width, Screen.height));
        return ratio < 1.6f ? ENUM_Device_Type.Tablet : ENUM_Device_Type.Phone;
    }

    public static string GetDeviceId() { return SystemInfo.deviceUniqueIdentifier; }
    public static string GetDeviceModel() { return SystemInfo.deviceModel; }
    public static string GetOS() { return Application.platform.ToString(); }
    public static string GetOSVersion() { return SystemInfo.operatingSystem; }
    public static string GetToken() { return ""; } // 푸시 토큰 없음
}
