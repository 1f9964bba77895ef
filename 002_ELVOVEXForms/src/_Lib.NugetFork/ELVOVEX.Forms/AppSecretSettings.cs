/*
 * Holds the license server URL, the API key and the application's name and grade, with
 * DateTime.MinValue as the default last date. AppSecretSettings_LocalServer reads
 * IXNERA_LICENSE_SERVER, falls back to a loopback server when it is blank, and leaves ApiKey
 * empty.
 */
using System;

/// <summary>
/// ライセンスサーバーへの接続設定とアプリの識別（LicenseBootstrap.Create が使う）。
/// 鍵は持たず、最終日は最終日判定を通さない値にしてある（サーバーの認証なしにライセンスは通らない）。
/// </summary>
public class AppSecretSettings
{
	public string BaseUrl { get; set; } = "";
	public string ApiKey { get; set; } = "";
	public string AppName { get; set; } = "";
	public string AppGrade { get; set; } = "";
	public DateTime AppMaxDate { get; set; } = DateTime.MinValue;

	/// <summary>このマシン上のライセンスサーバー（環境変数 IXNERA_LICENSE_SERVER で変更、既定はループバック）</summary>
	public static AppSecretSettings AppSecretSettings_LocalServer()
	{
		var url = Environment.GetEnvironmentVariable("IXNERA_LICENSE_SERVER");
		return new AppSecretSettings
		{
			BaseUrl = string.IsNullOrWhiteSpace(url) ? "http://127.0.0.1:8765" : url,
			AppName = "IxneRa",
			AppGrade = "1-Axis",
		};
	}
}
