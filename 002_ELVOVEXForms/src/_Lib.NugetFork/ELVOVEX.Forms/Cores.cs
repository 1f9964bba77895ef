/*
 * Builds the license objects from app settings and runs the start-up license check in a fixed
 * order: a debug bypass, the offline registry check, a seven-day grace period for installs never
 * registered, and then the online check, which may query the server.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using ELVOVEX.Forms;
using ELVOVEX.Libs;
using System;
using System.Management;
using System.Net.Http;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows.Forms;

public static class LicenseBootstrap
{
	public static (UserLicInfo user, ServerLic server) Create(AppSecretSettings setting)
	{
		var user = new UserLicInfo(setting.AppName, setting.AppGrade, setting.AppMaxDate);
		var server = new ServerLic(setting.BaseUrl, setting.ApiKey);
		return (user, server);
	}

	public static async Task<bool> CheckLicenseAsync(UserLicInfo userLic, ServerLic server,
													 bool noServerDebug, bool showMessage = true)
	{
		if (noServerDebug) return true;

		// This must run first, because it loads ServerStatusValue from the registry, and the grace
		// test below reads that value.
		if (!userLic.InitialExecCheck_Offline(showMessage)) return false;

		// 未登録の場合は初回起動から 7日間だけ許可する
		bool neverRegistered =
			userLic.ServerStatusValue == 0 ||
			userLic.ServerStatusValue == (int)ServerResponseStatus.NoLicense;
		if (neverRegistered && ElvovexConfig.IsWithinFirstLaunchGracePeriod(7))
			return true;

		if (!await userLic.IsLicensedNow(server, showMessage, 0.3)) return false;

		return true;
	}
}
