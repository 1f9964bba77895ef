/*
 * Client side of a license check: JSON reply and error types, UserLicInfo for this machine's
 * license state kept in the current user's registry, and ServerLic for posting JSON requests over
 * HTTP. UserLicInfo loads its state from the registry and compares dates locally. When a server
 * query is needed it calls ServerLic.GetLicenseStateAsync, which either returns a parsed
 * LicenseResponse or throws HttpRequestError carrying the server's code and expiry. Both results
 * are copied into UserLicInfo's fields. LastCheckDateTime is static, so every UserLicInfo in the
 * process shares one last-successful-check time.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using ELVOVEX.Forms;
using ELVOVEX.Libs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Management;
using System.Net.Http;
using System.Runtime.Versioning;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

/// <summary>
/// CreatorLicGen専用：管理者認証で使う魔法の文字列
/// </summary>
public static class AdminMagic
{
	public static string DeleteReason = "AdminForceDelete";
	public static string DiskSerialAny = "AdminDiskSerialAny";
	public static string RegisterFullLicense = "AdminRegisterFullLicense";
}

/// <summary>
/// Shape of the disk_usage object inside a /health reply; each property is bound to a lowercase
/// JSON key.
/// </summary>
public class DiskUsageInfo
{
	[JsonProperty("total")] public long Total { get; set; }
	[JsonProperty("used")] public long Used { get; set; }
	[JsonProperty("free")] public long Free { get; set; }
	[JsonProperty("percent")] public double Percent { get; set; }
}

public class MemoryUsageInfo
{
	[JsonProperty("total")] public long Total { get; set; }
	[JsonProperty("used")] public long Used { get; set; }
	[JsonProperty("free")] public long Free { get; set; }
	[JsonProperty("percent")] public double Percent { get; set; }
}

#region レスポンスデータ

/// <summary>
/// Every reply carries code and message; StatusValue is the integer that UserLicInfo stores in
/// ServerStatusValue and compares against ServerResponseStatus.
/// </summary>
public class ResponseBase
{
	[JsonProperty("code")] public int Code { get; set; }
	[JsonProperty("message")] public string Message { get; set; }

	public int StatusValue => Code;
}

public class LicenseData
{
	/// <summary>
	/// Nullable, so a reply without an expiry gives null, and SetExpireDateFromUTC then clears the
	/// local expiry.
	/// </summary>
	[JsonProperty("expiry_dt")] public DateTime? ExpiryDt { get; set; }
}

public class LicenseResponse : ResponseBase
{
	[JsonProperty("data")] public LicenseData Data { get; set; }

	/// <summary>
	/// Null-safe, so a reply without a data object yields null instead of throwing.
	/// </summary>
	public DateTime? ExpiryDt => Data?.ExpiryDt;

	public override string ToString()
	{
		return $"Code={Code}, Message={Message}, ExpiryDt={ExpiryDt?.ToString()}";
	}
}


public class ServerDateTimeData
{
	[JsonProperty("server_now")] public DateTime ServerNow { get; set; }
}

public class ServerDateTimeResponse : ResponseBase
{
	[JsonProperty("data")] public ServerDateTimeData Data { get; set; }

	/// <summary>
	/// Returns default(DateTime), which is DateTime.MinValue, when the reply has no data object.
	/// </summary>
	public DateTime ServerNow => Data?.ServerNow ?? default;
}

public class HealthData
{
	[JsonProperty("version")] public string Version { get; set; }
	[JsonProperty("database")] public string Database { get; set; }
	[JsonProperty("timestamp")] public DateTime Timestamp { get; set; }
	[JsonProperty("environment")] public string Environment { get; set; }
	[JsonProperty("disk_usage")] public DiskUsageInfo DiskUsage { get; set; }
	[JsonProperty("memory_usage")] public MemoryUsageInfo MemoryUsage { get; set; }
}

public class HealthCheckResponse : ResponseBase
{
	[JsonProperty("data")] public HealthData Data { get; set; }

	public string Version => Data?.Version;
	public string Database => Data?.Database;
	public DateTime Timestamp => Data?.Timestamp ?? default;
	public string Environment => Data?.Environment;
	public DiskUsageInfo DiskUsage => Data?.DiskUsage;   // 便利ショートカット
	public MemoryUsageInfo MemoryUsage => Data?.MemoryUsage;
}


#endregion


#region エラー

/// <summary>
/// Thrown by both send methods for any non-success HTTP status; ErrorCode is the server's "code" or
/// -1, and ExpiryDt is DateTime.MinValue when the reply gave no expiry.
/// </summary>
public class HttpRequestError : Exception
{
	public DateTime ExpiryDt;

	public HttpRequestError(string message, System.Net.HttpStatusCode statusCode, int errorCode,
							DateTime expiryDt, Dictionary<string, object> responseContent)
		: base(message)
	{
		StatusCode = statusCode;
		ErrorCode = errorCode;
		ExpiryDt = expiryDt;
		ResponseContent = responseContent;
	}

	public System.Net.HttpStatusCode StatusCode { get; }
	public int ErrorCode { get; }
	public Dictionary<string, object> ResponseContent { get; }

	public override string ToString()
	{
		var t = $"StatusCode={StatusCode}, ErrorCode={ErrorCode}, ExpiryDt={ExpiryDt.ToString()} Details(Dict)>>{Environment.NewLine}";
		foreach (var item in ResponseContent)
		{
			// Null values are printed as the text "null" so that one key per line is always shown.
			t += item.Key + ":" + (item.Value?.ToString() ?? "null") + Environment.NewLine;
		}
		return t;
	}
}
#endregion


/// <summary>
/// License state of one application on this machine, combining a hard final date built into the app
/// with the status and expiry last received from the server.
/// </summary>
public class UserLicInfo
{
	#region 保持するデータ

	public String AppName { get; set; } = "";
	public String AppGrade { get; set; } = "";

	public String Email { get; set; } = "";     // ユーザー登録はEMailをメールアドレスとしてカウント
	public String UserName { get; set; } = "";
	public String DiskSerial { get; set; } = "";
	public String Lang { get; set; } = "";

	/// <summary>
	/// アプリの最終有効期限
	/// </summary>
	public DateTime AppFinalExpireDate { get; set; } = DateTime.MinValue;

	/// <summary>
	/// ライセンス状態（サーバーから受け取ったステータスコード）
	/// </summary>
	public int ServerStatusValue { get; set; }

	/// <summary>
	/// ライセンスの有効期限（サーバー側から受け取ったもの）
	/// </summary>
	public DateTime? ServerStatusExpireDate { get; set; }

	/// <summary>
	/// Set to true only by InitialExecCheck_Offline.
	/// </summary>
	public bool Initialized = false;

	public override string ToString()
	{
		var sb = "AppName=" + this.AppName + Environment.NewLine;
		sb += "AppGrade=" + this.AppGrade + Environment.NewLine;
		sb += "EMail=" + this.Email + Environment.NewLine;
		sb += "UserName=" + this.UserName + Environment.NewLine;
		sb += "DiskSerial=" + this.DiskSerial + Environment.NewLine;

		sb += "AppFinalExpireDate=" + this.AppFinalExpireDate.ToString() + Environment.NewLine;
		sb += "ServerStatus(Enum)=" + ServerLic.GetServerResponseStatusName(this.ServerStatusValue) + Environment.NewLine;
		sb += "ServerStatusValue=" + this.ServerStatusValue.ToString() + Environment.NewLine;
		sb += "ServerStatusExpireDate=" + this.ServerStatusExpireDate.ToString() + Environment.NewLine;
		sb += "LastCheckDateTime=" + LastCheckDateTime.ToString() + Environment.NewLine;
		return sb;
	}

	// ServerStatusExpireDate のローカル時刻での設定
	public void SetExpireDateFromUTC(DateTime? utc)
	{
		// DateTime.MinValue counts as no expiry, because the send methods use that value when an
		// error reply carries no expiry_dt.
		if (!utc.HasValue || utc.Value == DateTime.MinValue)
		{
			this.ServerStatusExpireDate = null;
		}
		else
		{
			var udt = utc.Value;
			// Server dates arrive with Kind Utc (the JSON settings and AdjustToUniversal both
			// produce that), so ToLocalTime shifts them to local time before they are stored and
			// compared with DateTime.Now.
			this.ServerStatusExpireDate = udt.ToLocalTime();
		}
	}
	
	public void SetExpireDateFromUTCStr(string utc_date_str)
	{
		// A null provider means the current culture parses the string; AdjustToUniversal converts
		// the result to UTC.
		var dtUTC = DateTime.Parse(utc_date_str, null, DateTimeStyles.AdjustToUniversal);
		SetExpireDateFromUTC(dtUTC);
	}

	/// <summary>
	/// Starts at DateTime.MinValue, so the first IsLicensedNow in a process finds more than a day
	/// elapsed; only a successful GetLicenseStateAsync updates it.
	/// </summary>
	static DateTime LastCheckDateTime = DateTime.MinValue;

	#endregion

	#region 構築・レジストリからのロード・レジストリへのセーブ、初期実行チェック
	public UserLicInfo(string appName, string appGrade, DateTime finalExpireDate)
	{
		this.AppName = appName;
		this.AppGrade = appGrade;
		AppFinalExpireDate = finalExpireDate;
		// The serial is read through WMI once, at construction.
		DiskSerial = GetDiskSerial();
		// Zero means no known state: ServerRegistered treats it as unregistered, and IsLicensedNow
		// always queries the server for it.
		ServerStatusValue = 0;
	}
	
	public bool SaveToRegistry()
	{
		// CreateSubKey opens the key, or creates it when absent, with write access.
		using ( var key = Registry.CurrentUser.CreateSubKey(BaseUtils.RegKeyPath()))
		{
			if (key != null)
			{
				if (AppGrade != null) key.SetValue("AppGrade", AppGrade);
				if (UserName != null) key.SetValue("UserName", UserName);
				if (Email != null) key.SetValue("Email", Email);
				if (DiskSerial != null) key.SetValue("DiskSerial", DiskSerial);
				key.SetValue("Lang", Lang);

				// Stored as an int, which LoadFromRegistry reads back with an int type test.
				key.SetValue("ServerStatusValue", ServerStatusValue);
				if (ServerStatusExpireDate.HasValue)
					key.SetValue("ServerStatusExpireDate", ServerStatusExpireDate.Value.ToBinary().ToString());

				return true;
			}
			return false;
		}
	}
	public bool ClearRegistry()
	{
		// Resets user, email, status and expiry in memory and in the registry; AppGrade,
		// DiskSerial and Lang are kept. DeleteValue with false does not throw when a value is
		// absent.
		using (var key = Registry.CurrentUser.CreateSubKey(BaseUtils.RegKeyPath()))
		{
			if (key != null)
			{
				{
					UserName = "";
					key.DeleteValue("UserName", false);
				}
				{
					Email = "";
					key.DeleteValue("Email", false);
				}

				ServerStatusValue = 0;
				key.DeleteValue("ServerStatusValue", false);

				ServerStatusExpireDate = null;
				key.DeleteValue("ServerStatusExpireDate", false);

				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Uses the stored language or, if that is empty, the current culture's tag; for example
	/// "de-AT" gives de-DE, and any tag not starting with "ja" or "de" gives the invariant culture.
	/// Only the current thread's UI culture changes.
	/// </summary>
	void SetUILang()
	{
		var strLang = Lang;
		var strTag = string.IsNullOrEmpty(strLang) ? CultureInfo.CurrentCulture.IetfLanguageTag : strLang;
		if (strTag.StartsWith("ja"))
		{
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja-JP");
		}
		else if (strTag.StartsWith("de"))
		{
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
		}
		else
		{
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("");
		}
	}
	/// <summary>
	/// OpenSubKey returns null when the key does not exist; the method then returns false and every
	/// field keeps its constructor value. On success it also applies the UI language.
	/// </summary>
	public bool LoadFromRegistry()
	{
		using (var key = Registry.CurrentUser.OpenSubKey(BaseUtils.RegKeyPath()))
		{
			if (key != null)
			{
				UserName = key.GetValue("UserName") as string ?? "";
				Email = key.GetValue("Email") as string ?? "";
				Lang = key.GetValue("Lang") as string ?? "";
				SetUILang();

				// A missing or non-integer value becomes 0, meaning no known state.
				ServerStatusValue = (key.GetValue("ServerStatusValue") is int value) ? value : 0;
				var dt_str = key.GetValue("ServerStatusExpireDate") as string;
				if (dt_str != null)
				{
					if (long.TryParse(dt_str, out long l))
						ServerStatusExpireDate = DateTime.FromBinary(l);
					else
						ServerStatusExpireDate = null;
				}
				else
					ServerStatusExpireDate = null;

				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the serial of the first drive WMI enumerates, or "UNKNOWN" when there is no drive or
	/// no serial, or when the query throws.
	/// </summary>
	public static String GetDiskSerial()
	{
		try
		{
			using var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
			foreach (ManagementObject wmi_HD in searcher.Get())
			{
				return wmi_HD["SerialNumber"]?.ToString() ?? "UNKNOWN";
			}
			return "UNKNOWN";
		}
		catch (Exception ex)
		{
			return "UNKNOWN";
		}
	}

	#endregion

	#region ライセンスステータスコード判定ヘルパー
	/// <summary>
	/// True for every code except 0 and NoLicense, including the expired codes.
	/// </summary>
	internal bool ServerRegistered()
	{
		return (ServerStatusValue != (int)ServerResponseStatus.NoLicense
			 && ServerStatusValue != 0);
	}

	/// <summary>
	/// 永久ライセンスかどうか
	/// </summary>
	internal bool IsEternalLic()
	{
		return false;
	}

	#endregion

	#region ライセンス日付操作類、ローカル時刻のみで判定している

	/// <summary>
	/// Whole days left, truncated toward zero: an expiry 1.5 days ahead gives 1, and one 12 hours
	/// past gives (int)(-0.5) = 0, so the result only turns negative a full day after expiry.
	/// Unregistered gives 0, and registered without an expiry gives -1, which callers treat as
	/// expired.
	/// </summary>
	public int ExpireDateCount(DateTime local_now)
	{
		if (ServerRegistered())
		{
			if (ServerStatusExpireDate.HasValue)
			{
				return (int)(ServerStatusExpireDate.Value - local_now).TotalDays;
			}
			return -1;
		}
		return 0;
	}
	#endregion

	#region サーバー通信を含むコマンド（ライセンスの登録、ライセンス無効化要求、ライセンスチェック）
	/// <summary>
	/// On success it stores expiry and status, saves them to the registry and stamps
	/// LastCheckDateTime. A server error updates only the fields in memory and saves nothing, and
	/// any other exception leaves the state unchanged.
	/// </summary>
	public async Task<(bool Success, string Message)> GetLicenseStateAsync(ServerLic svr)
	{
		try
		{
			var response = await svr.GetLicenseStateAsync(AppName, AppGrade, Email, DiskSerial);
			SetExpireDateFromUTC(response.ExpiryDt);
			ServerStatusValue = response.StatusValue;
			SaveToRegistry();
			LastCheckDateTime = DateTime.Now;
			return (true, "");
		}
		catch (HttpRequestError ex)
		{
			// A reply without an expiry carries DateTime.MinValue, which SetExpireDateFromUTC
			// turns into null.
			SetExpireDateFromUTC(ex.ExpiryDt);
			ServerStatusValue = ex.ErrorCode;
			return (false, "Error ライセンスの取得に失敗");
		}
		catch (Exception ex)
		{
			return (false, "Exception:" + ex.ToString());
		}
	}

	/// <summary>
	/// アプリに最初に必ずチェックさせる初期ルーチン（オフラインチェック）
	/// </summary>
	public bool InitialExecCheck_Offline(bool showMessage = true)
	{
		// 情報の読み込みは先に行っておく
		bool bLoadReg = this.LoadFromRegistry();

		// The registry result also decides below whether the stored expiry is checked.
		Debug.WriteLine("LoadFromRegistry ->" + bLoadReg.ToString());

		this.Initialized = true;

		// 最終日の場合はここの判定でチェック終了（お試し版のダウンロードを想定）
		if (!IsEternalLic() && AppFinalExpireDate < DateTime.Now)
		{
			if (showMessage)
				MessageBox.Show(AppName + ":" + AppGrade + string.Format(ELVOVEX.Forms.LicRes.FmtFinalExpireDate, AppFinalExpireDate.ToString()),
					ELVOVEX.Forms.LicRes.MsgError, MessageBoxButtons.OK, MessageBoxIcon.Error);
			// Set in memory only; the registry is not written on this path.
			ServerStatusValue = (int)ServerResponseStatus.AppGradeExpired;
			return false;
		}
		else
		{
			// 有効期限切れの判定
			if (bLoadReg)
			{
				if (ServerRegistered())     // まだ認証サーバーに登録されていて、登録期限はある
				{
					// Only the two OK codes move to their expired codes; other codes stay as they
					// are. The method still returns true, leaving the refusal to IsLicensedNow.
					if (ExpireDateCount(DateTime.Now) < 0)
					{
						if (ServerStatusValue == (int)ServerResponseStatus.OK_TrialLic)
							ServerStatusValue = (int)ServerResponseStatus.LicTrialExpired;
						if (ServerStatusValue == (int)ServerResponseStatus.OK_FullLic)
							ServerStatusValue = (int)ServerResponseStatus.LicFullExpired;
						SaveToRegistry();
					}
				}
			}
			// オフラインでの最初の初期チェック
			return true;
		}
	}


	/// <summary>
	/// ライセンスチェックの実施（現在時刻からライセンスが切れ確認した場合、切れている場合はサーバーでのライセンスチェックを実施）
	/// </summary>
	public async Task<bool> IsLicensedNow(ServerLic svr, bool showMessage = true, double refresh_per = 0.3)
	{
		// 最終日の場合はここの判定でチェック終了（お試し版のダウンロードを想定）
		if (!IsEternalLic() && AppFinalExpireDate < DateTime.Now)
		{
			if (showMessage)
				MessageBox.Show(AppName
					+ string.Format(ELVOVEX.Forms.LicRes.FmtFinalExpireDate, AppFinalExpireDate),
					ELVOVEX.Forms.LicRes.MsgError, MessageBoxButtons.OK, MessageBoxIcon.Error);
			ServerStatusValue = (int)ServerResponseStatus.AppGradeExpired;
			return false;
		}

		// 最後にライセンスのチェックを行ってからの時間（たまにキャンセルされたライセンスがあったりするかもしれないので念の為通信確認する頻度をランダムで数日に一度くらいに設定する(ServerStatusValueは前回チェック時のものをそのまま使う)）
		TimeSpan ts = DateTime.Now - LastCheckDateTime;
		// Seeded with the current millisecond, so the sampled value differs between calls.
		Random rnd = new Random(DateTime.Now.Millisecond);
		bool bNeedServerCheck = false;
		// With no known status the server is always asked; otherwise only after at least a day
		// since the last successful check.
		if (ServerStatusValue == 0) bNeedServerCheck = true;
		else if (ts.TotalDays >= 1.0)
		{
			// With refresh_per 0.3, each call made a day or more after the last success has about
			// a 30% chance of querying the server.
			double random = rnd.NextDouble();
			bNeedServerCheck = bNeedServerCheck || random < refresh_per; // quick and dirty 
		}

		// The result of the query is not checked; after a failure the status is whatever the
		// server error set, or the previous value.
		if (bNeedServerCheck)
		{
			// An empty email means NoLicense without any call to the server.
			if (String.IsNullOrWhiteSpace(Email))
			{
				ServerStatusValue = (int)ServerResponseStatus.NoLicense;    // 認証必須なので、EMail存在確認してからでないと確認できない
			}
			else
			{
				// 更新
				var ret = await GetLicenseStateAsync(svr);
			}
		}
		if (ServerStatusValue == (int)ServerResponseStatus.NoLicense)
		{
			if (showMessage)
			{
				MessageBox.Show(AppName + ELVOVEX.Forms.LicRes.MsgNoLicPlzRegister, ELVOVEX.Forms.LicRes.MsgError,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return false;
		}

		// The same expiry rule as the offline check, but here the user is warned and false is
		// returned after the expired code is saved.
		if (ExpireDateCount(DateTime.Now) < 0)
		{
			if (showMessage)
				MessageBox.Show(AppName + string.Format(ELVOVEX.Forms.LicRes.FmtExpireLic, ServerStatusExpireDate.ToString()),
					ELVOVEX.Forms.LicRes.MsgWarning, MessageBoxButtons.OK, MessageBoxIcon.Error);
			if (ServerStatusValue == (int)ServerResponseStatus.OK_TrialLic)
				ServerStatusValue = (int)ServerResponseStatus.LicTrialExpired;
			if (ServerStatusValue == (int)ServerResponseStatus.OK_FullLic)
				ServerStatusValue = (int)ServerResponseStatus.LicFullExpired;
			SaveToRegistry();
			return false;
		}
		return true;
	}
	#endregion

	public string ShortLicenseString()
	{
		// The status name, followed by " >" and the expiry in yy/MM/dd format when one is known.
		var t = ServerLic.GetServerResponseStatusName(ServerStatusValue);
		if (ServerStatusExpireDate.HasValue) t += " >" + ServerStatusExpireDate.Value.ToString("yy/MM/dd");
		return t;
	}

}


/// <summary>
/// サーバーとデータのやり取りをするライブラリ
/// </summary>
public class ServerLic : IDisposable
{
	/// <summary>
	/// One client per ServerLic, carrying the API key header; Dispose releases it.
	/// </summary>
	private readonly HttpClient _httpClient;
	private readonly string _baseUrl;

	internal string BaseUrl => _baseUrl;

	private readonly JsonSerializerSettings _jsonSettings;


	#region サーバーから返ってくるステータスの名前取得
	public static string GetServerResponseStatusName(int statusCode)
	{
		// const に由来する値に対して、その名前を返却
		return Enum.GetName(typeof(ServerResponseStatus), statusCode) ?? "Unknown Status";
	}
	#endregion

	// この下から、サーバーにリクエストを送る処理
	#region コンストラクタと各メソッド
	public ServerLic(string baseUrl, string apiKey)
	{
		// Endpoints start with "/", so a base ending in "/" would otherwise produce a doubled
		// slash.
		_baseUrl = baseUrl.TrimEnd('/');
		_httpClient = new HttpClient();
		_httpClient.DefaultRequestHeaders.Add("X-API-Key", apiKey);

		// Request keys are already lowercase snake_case, which camel-casing leaves unchanged. Utc
		// zone handling gives dates the Utc Kind that SetExpireDateFromUTC expects.
		_jsonSettings = new JsonSerializerSettings
		{
			ContractResolver = new CamelCasePropertyNamesContractResolver(),
			DateTimeZoneHandling = DateTimeZoneHandling.Utc
		};
	}

	public async Task<LicenseResponse> RegisterTrialLicenseAsync(string appName, string appGrade, string email, string userName, string diskSerial)
	{
		var request = new { app_name = appName, app_grade = appGrade, email = email, user_name = userName, disk_serial = diskSerial };
		return await SendRequestAsync<LicenseResponse>("/register_trial", request);
	}
	/// <summary>
	/// Sends the same request as RegisterTrialLicenseAsync but returns the reply as a raw
	/// dictionary, and rethrows every failure without wrapping it.
	/// </summary>
	public async Task<Dictionary<string, object>> RegisterTrialLicenseAsync_DictResult(string appName, string appGrade, string email, string userName, string diskSerial)
	{
		var request = new { app_name = appName, app_grade = appGrade, email = email, user_name = userName, disk_serial = diskSerial };
		var response = await SendRequestAsDictionaryAsync("/register_trial", request);
		return response;
	}

	public async Task<LicenseResponse> RegisterFullLicenseAsync(
		string appName, string appGrade, string email, string userName, string diskSerial, int validDateCount, string reason)
	{
		var request = new
		{
			app_name = appName,
			app_grade = appGrade,
			email = email,
			user_name = userName,
			disk_serial = diskSerial,
			valid_date_count = validDateCount,
			reason = reason
		};
		return await SendRequestAsync<LicenseResponse>("/register", request);
	}

	public async Task<LicenseResponse> GetLicenseStateAsync(
		string appName, string appGrade, string email, string diskSerial)
	{
		var request = new { app_name = appName, app_grade = appGrade, email = email, disk_serial = diskSerial };
		return await SendRequestAsync<LicenseResponse>("/get_lic_state", request);
	}

	public async Task<LicenseResponse> DeleteLicenseAsync(
		string appName, string appGrade, string email, string diskSerial, string reason)
	{
		var request = new { app_name = appName, app_grade = appGrade, email = email, disk_serial = diskSerial, reason = reason };
		return await SendRequestAsync<LicenseResponse>("/delete_license", request);
	}

	public async Task<ServerDateTimeResponse> GetServerDateTimeAsync(
		string appName, string appGrade, string email, string diskSerial)
	{
		var request = new { app_name = appName, app_grade = appGrade, email = email, disk_serial = diskSerial };
		return await SendRequestAsync<ServerDateTimeResponse>("/get_server_datetime", request);
	}

	public async Task<HealthCheckResponse> CheckHealthAsync()
	{
		// A GET with null content, so no body is attached.
		return await SendRequestAsync<HealthCheckResponse>("/health", null, HttpMethod.Get);
	}

	/// <summary>
	/// ライセンス登録・ライセンスステータス問合せ・アプリ削除・サーバー時刻受信、の各処理中核を担うメソッド
	/// </summary>
	private async Task<T> SendRequestAsync<T>(string endpoint, object content, HttpMethod method = null) where T : ResponseBase
	{
		JObject dataJObj = null;
		try
		{
			var url = _baseUrl + endpoint;
			// POST unless a method is given.
			var request = new HttpRequestMessage(method ?? HttpMethod.Post, url);

			if (content != null)
			{
				var json = JsonConvert.SerializeObject(content, _jsonSettings);
				request.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
			}

			var response = await _httpClient.SendAsync(request);
			var responseContent = await response.Content.ReadAsStringAsync();

			if (!response.IsSuccessStatusCode)
			{
				// An empty or "null" body becomes an empty dictionary, so the key checks below
				// still work.
				var errorResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseContent, _jsonSettings) ?? new Dictionary<string, object>();
				int error_code = -1;
				DateTime expiry_dt = DateTime.MinValue;
				if (errorResponse.ContainsKey("code"))
				{
					// A code that is not numeric throws here, and the outer catch rewraps it as a
					// plain Exception instead of an HttpRequestError.
					error_code = int.Parse(errorResponse["code"].ToString());
				}
				else
				{
					// Adds a marker entry so that the ToString of HttpRequestError shows why
					// ErrorCode is -1.
					errorResponse["server error"] = "No error code from server";
				}
				// Nested JSON objects deserialize into JObject when the target value type is
				// object, so the expiry is read only when data is such an object and expiry_dt is
				// present and not null.
				if (errorResponse.TryGetValue("data", out var dataObj)
					&& (dataJObj = dataObj as JObject) != null
					&& dataJObj["expiry_dt"] != null
					&& dataJObj["expiry_dt"].Type != JTokenType.Null)
				{
					var jsonUtcDate = dataJObj["expiry_dt"].ToString();
					expiry_dt = DateTime.Parse(jsonUtcDate, null, DateTimeStyles.AdjustToUniversal);
				}
				throw new HttpRequestError(
					$"Server error: {response.StatusCode}",
					response.StatusCode,
					error_code,
					expiry_dt,
					errorResponse);
			}

			return JsonConvert.DeserializeObject<T>(responseContent, _jsonSettings);
		}
		catch (HttpRequestError ex)
		{
			// Rethrown unchanged so that UserLicInfo can read ErrorCode and ExpiryDt.
			Console.WriteLine(ex.ToString());
			throw;
		}
		catch (Exception ex)
		{
			// Network, timeout and parse failures are wrapped with the original exception kept as
			// the inner exception.
			throw new Exception("(LicServer.SendRequestAsync) request failed: " + ex.Message, ex);
		}
	}

	private async Task<Dictionary<string, object>> SendRequestAsDictionaryAsync(string endpoint, object content, HttpMethod method = null)
	{
		JObject dataJObj = null;
		try
		{
			var url = _baseUrl + endpoint;
			var request = new HttpRequestMessage(method ?? HttpMethod.Post, url);

			if (content != null)
			{
				var json = JsonConvert.SerializeObject(content, _jsonSettings);
				request.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
			}

			var response = await _httpClient.SendAsync(request);
			var responseContent = await response.Content.ReadAsStringAsync();

			if (!response.IsSuccessStatusCode)
			{
				var errorResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseContent, _jsonSettings) ?? new Dictionary<string, object>();
				int error_code = -1;
				DateTime expiry_dt = DateTime.MinValue;
				if (errorResponse.ContainsKey("code"))
				{
					error_code = int.Parse(errorResponse["code"].ToString());
				}
				else
				{
					errorResponse["server error"] = "No error code from server";
				}
				if (errorResponse.TryGetValue("data", out var dataObj)
					&& (dataJObj = dataObj as JObject) != null
					&& dataJObj["expiry_dt"] != null
					&& dataJObj["expiry_dt"].Type != JTokenType.Null)
				{
					var jsonUtcDate = dataJObj["expiry_dt"].ToString();
					expiry_dt = DateTime.Parse(jsonUtcDate, null, DateTimeStyles.AdjustToUniversal);
				}
				throw new HttpRequestError(
					$"Server error: {response.StatusCode}",
					response.StatusCode,
					error_code,
					expiry_dt,
					errorResponse);
			}

			// A success reply is returned as a raw key-value map, without the typed ResponseBase
			// shape.
			return JsonConvert.DeserializeObject<Dictionary<string, object>>(responseContent, _jsonSettings);
		}
		catch (HttpRequestError ex)
		{
			Console.WriteLine($"Error: {ex.StatusCode}, Details: {ex.ResponseContent}");
			throw;
		}
		catch (Exception ex)
		{
			Console.WriteLine("API request failed:  " + ex.Message, ex);
			throw;
		}
	}

	public void Dispose()
	{
		_httpClient?.Dispose();
	}
	#endregion
}
