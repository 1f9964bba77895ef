/*
 * Shows and maintains the user's license state in a Windows Forms dialog, which runs either in
 * server mode or in a local mode driven by per-user registry values. Callers must pass UserLic and
 * Server through SetInitialInfo before the form is shown, because the Shown handler throws if
 * either is null and every later handler uses them. Network actions run through
 * ExecuteWithErrorHandlingAndUI, which drives the status label and then refreshes the axis and
 * machine-count displays. Service codes typed into the maintenance box are dispatched one at a
 * time by ExecSvcCodeAsync, which writes the NoServerDebug, MaxMachineCount and
 * AllowedMachineAxisFlags registry values and reports each change through the three Action
 * callbacks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Threading.Tasks;
using ELVOVEX.Libs;
using Microsoft.Win32;



namespace ELVOVEX.Forms
{
	/// <summary>
	/// ライセンス管理フォーム
	/// </summary>
	public partial class LicenseForm : Form
	{
		#region メンテナンスコマンドが定義してよい定数
		/// <summary>
		/// ExecSvcCodeAsync matches these codes by exact, case-sensitive string equality against
		/// each trimmed entry, so a code typed with different casing counts as invalid.
		/// </summary>
		private const string SVC_INITIAL_LICENSE = "LS0001";
		private const string SVC_LOCAL_DEL = "LD5514";
		private const string SVC_SVR_DEL_LIC = "SD5963";
		private const string SVC_LIC_SERVER_INFO = "SI2415";
		private const string SVC_LIC_SVR_CHG = "SC5514";
		private const string SVC_MULTIMACHINE_ENABLE = "MT1616";
		private const string SVC_MULTIMACHINE_DISABLE = "MT0000";
		private const string SVC_LOCAL_AUTH_ENABLE = "LM7792";
		private const string SVC_LOCAL_AUTH_DISABLE = "SM7272";
		private const string SVC_AXIS_ENABLE_XYZA = "AX4A82";
		private const string SVC_AXIS_ENABLE_XYZB = "BX4B29";
		private const string SVC_AXIS_ENABLE_XYZAC = "CX5C69";
		private const string SVC_AXIS_ENABLE_BF6AX = "FX6W22";
		#endregion


		/// <summary>
		/// フォームのコントロールをリソースから設定する
		/// </summary>
		private void SetResourceStringToForm()
		{
			// ラベル等のテキスト
			LblUserName.Text = LicRes.LblUserName;
			LblEMail.Text = LicRes.LblEMail;
			LblMachineID.Text = LicRes.LblMachineID;
			LblAppName.Text = LicRes.LblAppName;
			LblAppGrade.Text = LicRes.LblAppGrade;
			LblLicExpire.Text = LicRes.LblLicExpire;
			LblSvcCode.Text = LicRes.LblSvcText;
			// ボタンのテキスト
			BtnServerHealth.Text = LicRes.BtnServerHealth;
			BtnCheckLicense.Text = LicRes.BtnCheckLicense;
			BtnBuy.Text = LicRes.BtnBuy;
			BtnRegisterTrial.Text = LicRes.BtnRegisterTrial;
			BtnMainte.Text = LicRes.BtnMainte;
			// 一般的なボタン
			BtnOk.Text = CamPropRes.CommonOk;
			// ライセンス情報ラベル
			label8.Text = LicRes.LicLabelLicense;
			label9.Text = LicRes.LicLabelStatus;

			// Sets the window title, replacing the designer's fixed caption.
			this.Text = LicRes.LicenseForm;
		}

		#region UIアクセス
		/// <summary>
		/// デバッグ情報を表示
		/// </summary>
		private void Debug(string s)
		{
			// Every message ends with a newline, so successive calls stack as separate lines in
			// the multiline box.
			TxtDebug.AppendText(s + Environment.NewLine);
		}

		/// <summary>
		/// 通信結果を表示
		/// </summary>
		private void CommResult(bool isSuccess)
		{
			// Success shows a blue background and failure a red one; CommReady uses cyan for idle
			// and yellow for busy, so the four states can be told apart by colour.
			if (isSuccess)
			{
				LblCommStatus.Text = LicRes.CommStatusSuccess;
				LblCommStatus.BackColor = System.Drawing.Color.FromArgb(192, 192, 255);
			}
			else
			{
				LblCommStatus.Text = LicRes.CommStatusError;
				LblCommStatus.BackColor = System.Drawing.Color.FromArgb(255, 192, 192);
			}
		}

		private void CommReady(bool isReady)
		{
			if (isReady)
			{
				LblCommStatus.Text = LicRes.CommStatusReady;
				LblCommStatus.BackColor = System.Drawing.Color.FromArgb(192, 255, 255);
			}
			else
			{
				LblCommStatus.Text = LicRes.CommStatusWorking;
				LblCommStatus.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
			}
		}
		#endregion

		#region //-- 外部プロパティ

		/// <summary>
		/// Server 接続クラス
		/// </summary>
		public ServerLic Server { get; set; } = null;
		/// <summary>
		/// ユーザライセンス情報
		/// </summary>
		public UserLicInfo UserLic { get; set; } = null;
		#endregion
		
		/// <summary>
		/// These callbacks are invoked with ?. so leaving them unset is allowed; the machine-count
		/// callback receives -1 for unlimited, and the axis callback receives the full flag word as
		/// an int, not just the bit that was added.
		/// </summary>
		public Action<int> OnMaxMachineCountChanged { get; set; }
		public Action<int> OnAllowedMachineAxisChanged { get; set; }
		
		public Action<bool> OnNoServerDebugChanged { get; set; }

		public LicenseForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Must run before the form is shown; otherwise LicForm_Shown throws.
		/// </summary>
		public void SetInitialInfo(UserLicInfo user, ServerLic svr)
		{
			UserLic = user;
			Server = svr;

		}

		private void LicForm_Shown(object sender, EventArgs e)
		{
			// Failing here stops the form from filling any field, which is why SetInitialInfo is a
			// precondition.
			if(Server==null)throw new Exception("Server==null");
			if(UserLic==null) throw new Exception("UserLic==null");

			SetResourceStringToForm();

			TxtEMail.Text = UserLic.Email;
			TxtUserName.Text = UserLic.UserName;
			TxtAppName.Text = UserLic.AppName;
			TxtAppGrade.Text = UserLic.AppGrade;
			TxtMachineID.Text = UserLic.DiskSerial;

			// Prefilled e-mail and user name are locked, while empty ones stay editable so the
			// user can type them before trial registration or a license check.
			TxtEMail.ReadOnly = !string.IsNullOrEmpty(TxtEMail.Text);
			TxtUserName.ReadOnly = !string.IsNullOrEmpty(TxtUserName.Text);

			// A "/" inside a custom DateTime format is replaced by the current culture's date
			// separator, so the shown separator can differ from a slash.
			LblFinalExpire.Text = "G:" + UserLic.AppGrade 
				+ " D:" + UserLic.AppFinalExpireDate.ToString("yyyy/MM/dd");

			// Shows the status and expiry stored in UserLic from earlier checks, without
			// contacting the server.
			ShowLicense(UserLic.ServerStatusValue, UserLic.ServerStatusExpireDate);

			UpdateAuthModeDisplay();
			UpdateAxisOptionDisplay();
			UpdateMaxMachineCountDisplay();
			CommReady(true);
		}

		/// <summary>
		/// 現在の認証モード表示ラベルを更新する
		/// </summary>
		private void UpdateAuthModeDisplay()
		{
			bool local = IsLocalAuthMode();
			LblAuthMode.Text = "認証モード: " + (local ? "ローカル認証" : "サーバー認証");
		}

		/// <summary>
		/// 軸オプション（XYZ/XYZA/XYZB/XYZAC/AX6BF）のチェック状態を表示更新する
		/// ローカル認証時はレジストリ保存値、
		/// サーバー認証時はサーバー ライセンス情報から算出する
		/// </summary>
		private void UpdateAxisOptionDisplay()
		{
			bool localAuth = IsLocalAuthMode();

			// Three cases: server mode with a registered license checks every box; local mode
			// reads the registry flags; server mode without registration leaves flags at None, so
			// only XYZ is checked.
			bool allAllowed = false;
			int flags = (int)MachineAxisAllowFlags.None;
			if (!localAuth && UserLic.ServerRegistered())
			{
				// サーバー認証モード、かつサーバー認証済み
				allAllowed = true;
			}
			else
			{
				if (localAuth)
				{
					// ローカル認証モードでは、AllowedMachineAxisFlags を参照
					using (RegistryKey key = Registry.CurrentUser.OpenSubKey(BaseUtils.RegKeyPath()))
					{
						// A missing key, a missing value, or a value that is not an int all fall
						// back to None.
						flags = (int)(key?.GetValue("AllowedMachineAxisFlags") is int i
							? i : (int)MachineAxisAllowFlags.None);
					}
				}
			}

			// XYZ: 常に有効
			CbxXYZ.Checked = IsXyzAllowed(MachineAxis.XYZ);
			// 拡張軸オプション: 該当フラグが立っているか、allAllowedならチェック
			CbxXYZA.Checked = IsXyzAllowed(MachineAxis.XYZA);
			// IsXyzAllowed treats XYZ as always allowed; any other axis is allowed when allAllowed
			// is set or its ToAllowFlag bit is present. For example, in local mode with only the
			// XYZB bit stored, only XYZ and XYZB are checked.
			CbxXYZB.Checked = IsXyzAllowed(MachineAxis.XYZB);
			CbxXYZAC.Checked = IsXyzAllowed(MachineAxis.XYZAC);
			CbxAX6BF.Checked = IsXyzAllowed(MachineAxis.BF6Ax);
			// ローカル関数
			bool IsXyzAllowed(MachineAxis axis) => axis == MachineAxis.XYZ ||
				allAllowed || (flags & (int)axis.ToAllowFlag()) != 0;
		}

		/// <summary>
		/// 最大機械定義数の表示を更新する（ローカル認証モード時のみ有効なレジストリ値）
		/// </summary>
		private void UpdateMaxMachineCountDisplay()
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(BaseUtils.RegKeyPath()))
			{
				// Read whatever the auth mode; an absent value shows 1, and -1 shows as unlimited,
				// matching what the multi-machine service codes write.
				int maxCount = (int)(key?.GetValue("MaxMachineCount") is int i ? i : 1);
				LblMaxMachineCount.Text = "最大機械定義数: "
					+ (maxCount == -1 ? "無制限" : maxCount.ToString());
			}
		}

		/// <summary>
		/// 現在NoServerDebug=1（ローカル認証モード）かどうかを返す
		/// </summary>
		private bool IsLocalAuthMode()
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(BaseUtils.RegKeyPath()))
			{
				// Any nonzero NoServerDebug means local mode; an absent value or absent key means
				// server mode.
				int noServerDebug = (int)(key?.GetValue("NoServerDebug") is int i ? i : 0);
				return (noServerDebug != 0);
			}
		}

		/// <summary>
		/// ローカル認証モードでのライセンス状態メッセージを表示する（サーバー通信なし）
		/// </summary>
		private void ShowLocalLicenseInfo()
		{
			int flags;
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(
				BaseUtils.RegKeyPath()))
			{
				flags = (int)(key?.GetValue(
					"AllowedMachineAxisFlags") is int i
					? i : (int)MachineAxisAllowFlags.None);
			}
			// Walks every MachineAxis value in enum order, keeps XYZ plus each axis whose allow
			// bit is set, and joins the names with ", " for the message.
			var usableList = Enum.GetValues(typeof(MachineAxis)).Cast<MachineAxis>()
				.Where(axis => axis == MachineAxis.XYZ ||
					(flags & (int)axis.ToAllowFlag()) != 0)
				.Select(axis => axis.ToString());
			string msg = "認証モード: ローカル認証" + Environment.NewLine
				+ "利用可能な機械: " + string.Join(", ", usableList) + Environment.NewLine
				+ "利用可能期限: " + UserLic.AppFinalExpireDate.ToString("yyyy/MM/dd");
			Debug(msg);
			MessageBox.Show(msg, LicRes.MsgLicState,
				MessageBoxButtons.OK, MessageBoxIcon.Information);
		}




		/// <summary>
		/// 通信処理をUI表示とエラー処理で包んで実行する
		/// </summary>
		/// <param name="action"></param>
		private async Task ExecuteWithErrorHandlingAndUI(Func<Task> action)
		{
			// Shows the busy state before the request starts.
			CommReady(false);

			try
			{
				// Awaiting a short delay hands control back to the message loop, so the busy label
				// can repaint before the action begins.
				await Task.Delay(1);
				await action(); // 実際の通信処理を実行
				// Reached only when the action did not throw. Errors the action catches itself end
				// here too, so this call replaces any status the action set.
				CommResult(true); // 通信成功
			}
			catch (Exception ex)
			{
				CommResult(false); // 通信失敗
				await Task.Delay(1);
				MessageBox.Show(LicRes.MsgBasicCommError + ex.Message, LicRes.MsgError,
								MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// Runs on both paths, so the label always returns to the idle state and the
				// displays re-read the registry and UserLic after every request.
				CommReady(true);
				// 処理完了後に、軸オプション/最大機械定義数の表示を
				// 現在の認証モード・AllowedMachineAxisFlags・
				// サーバー ライセンス情報に追従させる
				UpdateAxisOptionDisplay();
				UpdateMaxMachineCountDisplay();
			}
		}

		/// <summary>
		/// Name and e-mail are written to UserLic and saved before the request, so they are kept
		/// even if registration fails.
		/// </summary>
		private async void BtnRegisterTrial_Click(object sender, EventArgs e)
		{
			// 設定前のバリデーションチェック
			if (string.IsNullOrWhiteSpace(TxtEMail.Text) || string.IsNullOrWhiteSpace(TxtUserName.Text))
			{
				MessageBox.Show(LicRes.MsgEmailUserNameRequired,
					LicRes.MsgWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			UserLic.Email = TxtEMail.Text;
			UserLic.UserName = TxtUserName.Text;
			UserLic.SaveToRegistry();


			Debug("CheckHealthAsync.. Start");
			await ExecuteWithErrorHandlingAndUI(async () =>
			{
				try
				{
					// The machine ID sent is read fresh from UserLicInfo.GetDiskSerial, not taken
					// from the read-only text box.
					var response = await Server.RegisterTrialLicenseAsync
								(TxtAppName.Text, TxtAppGrade.Text,
								TxtEMail.Text, TxtUserName.Text, UserLicInfo.GetDiskSerial());
					// On success the status is set to 2001 whatever the response holds; only the
					// expiry comes from the response.
					UserLic.ServerStatusValue = 2001;
					UserLic.SetExpireDateFromUTC(response.ExpiryDt);
					// A successful trial registration also forces server mode by writing
					// NoServerDebug as 0.
					SetNoServerDebug(false);
					string message = "Trial Register Success. " + Environment.NewLine
						+ "Expiry date =" + UserLic.ServerStatusExpireDate.ToString()
						+ Environment.NewLine;
					Debug(message);
					MessageBox.Show("Contents:" + message, LicRes.MsgSuccess + ":"
						+ LicRes.MsgTrialLicenseApproved,
						MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				catch (HttpRequestError ex)
				{
					var err_str = ex.ToString();
					// The error code and expiry carried by the exception replace the stored
					// status, so UserLic reflects the server's reply even when the request is
					// refused.
					UserLic.ServerStatusValue = ex.ErrorCode;
					UserLic.SetExpireDateFromUTC(ex.ExpiryDt);
					string strUTC = ex.ExpiryDt.ToString();
					// 4090 is reported as an informational notice with a success status; any other
					// code is shown as a request error.
					if (ex.ErrorCode == 4090)
					{
						// 申請重複
						string message = "License Already exists." + Environment.NewLine
							+ "Expiry date =" + strUTC + Environment.NewLine;
						CommResult(true);
						MessageBox.Show("Contents: " + message,
							LicRes.MsgNotice + ":" + LicRes.MsgTrialAlreadyExists,
							MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
					else
					{
						// 申請時の要求エラー
						string name = ServerLic.GetServerResponseStatusName((int)ex.StatusCode);
						string message = "Request Error:" + Environment.NewLine
							+ err_str;
						Debug(message);
						CommResult(false);
						MessageBox.Show("Contents: " + message,
							LicRes.MsgError + ":" + LicRes.MsgReqError,
							MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
			});
		}

		/// <summary>
		/// Only reads the server's health data and changes no license state.
		/// </summary>
		private async void BtnServerHealth_Click(object sender, EventArgs e)
		{
			Debug("CheckHealthAsync.. Start");
			await ExecuteWithErrorHandlingAndUI(async () =>
			{
				HealthCheckResponse response = await Server.CheckHealthAsync();
				string outMsg = "Environment=" + response.Environment + Environment.NewLine
					+ "Version=" + response.Version + Environment.NewLine
					+ "Database=" + response.Database + Environment.NewLine
					+ "Timestamp=" + response.Timestamp;
				Debug(outMsg);

				MessageBox.Show("Contents:" + outMsg, LicRes.MsgSuccess + "："
					+ LicRes.MsgGoodServerHealth,
					MessageBoxButtons.OK, MessageBoxIcon.Information);
			});
		}


		/// <summary>
		/// The license box shows the status name followed by its code in parentheses, e.g. a status
		/// of 2010 shows its looked-up name then "(2010)".
		/// </summary>
		private void ShowLicense(int statusValue, DateTime? dt)
		{
			TxtLicense.Text = $"{ServerLic.GetServerResponseStatusName(statusValue)}({statusValue})";

			// サーバー接続不要状態下は、通常は失効日時は(none)
			// ここでは初回起動から7日間だけ、無料トライアルライセンスの
			// 失効日を特別に表示する
			if ((statusValue == 0
				|| statusValue == 2010)
				&& ElvovexConfig.IsWithinFirstLaunchGracePeriod(7))
			{
				// For status 0 or 2010 within seven days of first launch, the shown expiry is the
				// first-launch date plus seven days; it is formatted through the resource format
				// with the date as argument 0 and 7 as argument 1.
				DateTime expireDate = ElvovexConfig.CurrentFirstLaunchDate.AddDays(7);
				TxtLicExpireDt.Text = string.Format(CultureInfo.InvariantCulture,
					LicRes.FmtFirstLaunchGraceTrial, expireDate, 7);
			}
			else
			{
				// The nullable date uses its current-culture string form, and null shows "(none)".
				TxtLicExpireDt.Text = (dt == null ? "(none)" : dt.ToString());
			}

		}

		/// <summary>
		/// In local mode no request is sent; the handler only shows the registry-based state and
		/// refreshes the displays.
		/// </summary>
		private async void BtnCheckLicense_Click(object sender, EventArgs e)
		{
			// ローカル認証モードでは、サーバー照会（通信）を行わず、
			// レジストリ保存済みのライセンス情報とAllowedMachineAxisFlags
			// を参照して表示するのみとする
			if (IsLocalAuthMode())
			{
				ShowLocalLicenseInfo();
				UpdateAxisOptionDisplay();
				UpdateMaxMachineCountDisplay();
				return;
			}

			// Only the e-mail is required for a check; the user name is not validated here.
			if (string.IsNullOrWhiteSpace(TxtEMail.Text))
			{
				MessageBox.Show(LicRes.MsgEmailRequired,
					LicRes.MsgWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}



			Debug("GetLicenseStateAsync.. Start");
			await ExecuteWithErrorHandlingAndUI(async () =>
			{
				try
				{
					var response = await Server.GetLicenseStateAsync
						(TxtAppName.Text, TxtAppGrade.Text,
						TxtEMail.Text, UserLicInfo.GetDiskSerial());
					// After success, the status, expiry, typed name, e-mail and machine ID are all
					// persisted, then the license box is redrawn from the saved values.
					UserLic.ServerStatusValue = response.StatusValue;
					UserLic.SetExpireDateFromUTC(response.ExpiryDt);
					UserLic.UserName = TxtUserName.Text;
					UserLic.Email = TxtEMail.Text;
					UserLic.DiskSerial = TxtMachineID.Text;
					UserLic.SaveToRegistry();
					ShowLicense(UserLic.ServerStatusValue, UserLic.ServerStatusExpireDate);
					string message = $"License Status {TxtLicense.Text}{Environment.NewLine}ExpireDate {UserLic.ServerStatusExpireDate}";
					Debug(message);
					MessageBox.Show("Contents:" + message, LicRes.MsgSuccess + "：" + LicRes.MsgLicState,
						MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				catch (HttpRequestError ex)
				{
					// The error path also updates and saves the status and expiry, so a refused
					// check overwrites the stored license state.
					UserLic.ServerStatusValue = ex.ErrorCode;
					UserLic.SetExpireDateFromUTC(ex.ExpiryDt);
					ShowLicense(UserLic.ServerStatusValue, UserLic.ServerStatusExpireDate);
					UserLic.SaveToRegistry();
					string message = ex.ToString();
					Debug(message);

					// 2010 is treated as a normal "not registered" answer: success status and a
					// prompt to register.
					if (ex.ErrorCode == 2010)
					{
						CommResult(true);		// この場合は正常なので、通信結果は成功表示
						MessageBox.Show(LicRes.MsgNoLicPlzRegister, LicRes.MsgNotice + ":"
							+ LicRes.MsgLicState,
							MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
					else
					{
						// Set directly rather than through CommResult so the label reads
						// "ReqError"; the wrapper's later calls still replace it.
						LblCommStatus.Text = "ReqError";
						LblCommStatus.BackColor = System.Drawing.Color.FromArgb(255, 192, 192);

						MessageBox.Show("Contents:" + message, LicRes.MsgError + ":" + LicRes.MsgLicState,
							MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
			});
		}



		private void BtnBuy_Click(object sender, EventArgs e)
		{
		}

		private void LicTimer_Tick(object sender, EventArgs e)
		{

		}
		#region // メンテナンスコマンド 5514
		/// <summary>
		/// Entries are split on ';', trimmed and emptied entries dropped, so "A; ;B " yields the
		/// two codes A and B.
		/// </summary>
		private async void BtnMainte_Click(object sender, EventArgs e)
		{
			// テキストを「;」で分割して配列にする
			string[] svcCodes = TxtServiceCode.Text.Split(';')
				.Select(s => s.Trim())
				.Where(s => s != "")
				.ToArray();

			if (svcCodes.Length == 0)
			{
				MessageBox.Show(
					LicRes.MsgDontExecThisFunction + Environment.NewLine
						+ LicRes.MsgInvalidSvcCode, LicRes.MsgWarning);
				return;
			}

			// 実行確認
			DialogResult result = MessageBox.Show(
				LicRes.MsgDontExecThisFunction + Environment.NewLine
				+ LicRes.MsgAreYouSureForExecSvc + ": " + string.Join("; ", svcCodes),
				LicRes.MsgWarning, MessageBoxButtons.YesNo);
			// Only an explicit No cancels; the box offers just Yes and No.
			if (result == DialogResult.No)
			{ return; }

			// 事後チェック用に無効コードを追跡
			var invalidSvcCodes = new List<string>();

			// Codes run in the typed order, and that order matters: SVC_INITIAL_LICENSE followed
			// by SVC_AXIS_ENABLE_XYZA leaves XYZ and XYZA allowed, while the reverse order ends
			// with XYZ only, because the initial-license code overwrites the flags.
			foreach (string svc_code in svcCodes)
			{
				try
				{
					// A false result means the code matched no constant. Exceptions are only
					// logged, are not added to the invalid list, and do not stop the remaining
					// codes.
					bool isValidSvc = await ExecSvcCodeAsync(svc_code);
					if (!isValidSvc)
					{ invalidSvcCodes.Add(svc_code); }
				}
				catch (HttpRequestError ex)
				{
					Debug("HttpRequestError For Svc Code =" + svc_code + ". Contents: " + ex.ToString());
				}
				catch (Exception ex)
				{
					Debug("Exception For Svc Code =" + svc_code + ". Contents: " + ex.Message);
				}
			}

			// 事後に無効コードだけ報告
			if (invalidSvcCodes.Count > 0)
			{
				MessageBox.Show(
					LicRes.MsgInvalidSvcCode + ": " + string.Join("; ", invalidSvcCodes),
					LicRes.MsgError,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			// メンテナンス後、軸オプション/最大機械定義数の表示を更新
			UpdateAxisOptionDisplay();
			UpdateMaxMachineCountDisplay();
			// The box is cleared after every run, including when some codes failed.
			TxtServiceCode.Text = "";
		}



		/// <summary>
		/// Returns true for any recognised code and false only when nothing matches; exceptions
		/// from server calls propagate to BtnMainte_Click.
		/// </summary>
		private async Task<bool> ExecSvcCodeAsync(string svc_code)
		{
			// CreateSubKey opens the key or creates it, so the values can be written even on a
			// first run.
			if (svc_code == SVC_INITIAL_LICENSE)
			{
				// 初期ライセンス状態を適用
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(BaseUtils.RegKeyPath()))
				{
					// NoServerDebug を有効化：ローカルモードに移行
					key?.SetValue("NoServerDebug", 1);
					key?.SetValue("MaxMachineCount", 1);
					key?.SetValue("AllowedMachineAxisFlags",
						(int)MachineAxisAllowFlags.XYZ);
				}
				// Callers are notified after the registry write, so a callback that reads the
				// registry sees the new values.
				OnNoServerDebugChanged?.Invoke(true);
				OnMaxMachineCountChanged?.Invoke(1);
				OnAllowedMachineAxisChanged?.Invoke((int)MachineAxisAllowFlags.XYZ);
				Debug($"初期ライセンス設定を適用しました。"
				+ $"NoServerDebug={true}, MaxMachineCount={1}, "
				+ $"AllowedMachineAxisFlags={MachineAxisAllowFlags.XYZ}");
				// Only the mode label is refreshed here; the axis and count displays are refreshed
				// by BtnMainte_Click after the loop.
				UpdateAuthModeDisplay();
			}
			else if (svc_code == SVC_LOCAL_DEL)
			{
				// 以下の画面入力項目は失わないように
				string userName = TxtUserName.Text;
				string email = TxtEMail.Text;
				// Name and e-mail are captured first because the reload below repopulates the text
				// boxes from UserLic. DeleteValue with false does not throw when a value is
				// already absent.
				bool isSuccess = UserLic.ClearRegistry();
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(BaseUtils.RegKeyPath()))
				{
					key?.DeleteValue("Initialized", false);
					key?.DeleteValue("AllowedMachineAxisFlags", false);
					key?.SetValue("NoServerDebug", 0);
				}
				OnAllowedMachineAxisChanged?.Invoke((int)MachineAxisAllowFlags.None);
				OnNoServerDebugChanged?.Invoke(false);
				Debug("Result : " + isSuccess.ToString());
				// Re-runs the Shown handler to reload every field from UserLic after clearing;
				// this throws if Server or UserLic is null.
				LicForm_Shown(this, EventArgs.Empty);

				// Whatever the reload produced, the typed values are put back and left editable.
				TxtUserName.Text = userName;
				TxtEMail.Text = email;
				TxtUserName.ReadOnly = false;
				TxtEMail.ReadOnly = false;
			}
			else if (svc_code == SVC_SVR_DEL_LIC)
			{
				// Passes AdminMagic.DiskSerialAny and AdminMagic.DeleteReason unchanged, together
				// with the stored app name, grade and e-mail.
				var response = await Server.DeleteLicenseAsync(
					UserLic.AppName, UserLic.AppGrade,
					UserLic.Email, AdminMagic.DiskSerialAny,
					AdminMagic.DeleteReason);
				Debug("Result : " + response.ToString());
			}
			else if (svc_code == SVC_LIC_SVR_CHG)
			{
				Debug(LicRes.MsgNotImplemented + "CHANGE LIC_SVR");
			}
			else if (svc_code == SVC_LIC_SERVER_INFO)
			{
				Debug("License Server Information.");
				// Only logs the server URL and app identity and changes no state.
				Debug($"URL= {Server.BaseUrl}"
					+ $" AppName= {UserLic.AppName} Grade={UserLic.AppGrade}");
			}
			else if (svc_code == SVC_MULTIMACHINE_ENABLE)
			{
				// -1 is the value UpdateMaxMachineCountDisplay shows as unlimited.
				int maxCount = -1;
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(BaseUtils.RegKeyPath()))
				{
					key?.SetValue("MaxMachineCount", maxCount);
				}
				OnMaxMachineCountChanged?.Invoke(maxCount);
				Debug($"MaxMachineCount={maxCount} (無制限) に設定しました。");
			}
			else if (svc_code == SVC_MULTIMACHINE_DISABLE)
			{
				int maxCount = 1;
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(BaseUtils.RegKeyPath()))
				{
					key?.SetValue("MaxMachineCount", maxCount);
				}
				OnMaxMachineCountChanged?.Invoke(maxCount);
				Debug($"MaxMachineCount={maxCount} に設定しました。");
			}
			else if (svc_code == SVC_AXIS_ENABLE_XYZA)
			{
				// The axis codes only add bits; none of these branches clears a bit, and only
				// SVC_INITIAL_LICENSE or SVC_LOCAL_DEL resets the flags.
				AddAllowedMachineAxis(MachineAxisAllowFlags.XYZA);
			}
			else if (svc_code == SVC_AXIS_ENABLE_XYZB)
			{
				AddAllowedMachineAxis(MachineAxisAllowFlags.XYZB);
			}
			else if (svc_code == SVC_AXIS_ENABLE_XYZAC)
			{
				AddAllowedMachineAxis(MachineAxisAllowFlags.XYZAC);
			}
			else if (svc_code == SVC_AXIS_ENABLE_BF6AX)
			{
				AddAllowedMachineAxis(MachineAxisAllowFlags.AX6BF);
			}
			else if (svc_code == SVC_LOCAL_AUTH_ENABLE)
			{
				// These two codes only switch the mode and leave the axis flags and machine count
				// as they are.
				SetNoServerDebug(true);
			}
			else if (svc_code == SVC_LOCAL_AUTH_DISABLE)
			{
				SetNoServerDebug(false);
			}
			else { return false; }
			// Reached by every matched branch, including those that only log.
			return true;
		}

		#region ユーティリティ

		/// <summary>
		/// 軸オプションフラグのビットを追加し、AllowedMachineAxisFlags
		/// レジストリへ加算保存する
		/// </summary>
		private void AddAllowedMachineAxis(MachineAxisAllowFlags flag)
		{
			// The new bit is ORed into the stored flags, so adding XYZA to stored XYZ keeps both
			// bits, and adding a bit that is already set leaves the value unchanged.
			int currentFlags;
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(
				BaseUtils.RegKeyPath()))
			{
				int before = (int)(key?.GetValue(
					"AllowedMachineAxisFlags") is int i
					? i : (int)MachineAxisAllowFlags.None);
				currentFlags = before | (int)flag;
				key?.SetValue("AllowedMachineAxisFlags", currentFlags);
			}
			// The callback receives the combined flag word, not just the added bit.
			OnAllowedMachineAxisChanged?.Invoke(currentFlags);
			Debug($"AllowedMachineAxisFlags={currentFlags} ({flag}を追加)に設定しました。");
			// In server mode UpdateAxisOptionDisplay never reads these flags, so the change takes
			// effect only after switching to local mode.
			if (!IsLocalAuthMode())
			{
				Debug("現在はサーバー認証モードのため、"
					+ "この設定は今は反映されません"
					+ "（ローカル認証モードでのみ有効。LM7792で切替可能）。");
			}
		}
		/// <summary>
		/// NoServerDebug値をレジストリへ保存し、認証モード表示を更新する
		/// </summary>
		private void SetNoServerDebug(bool value)
		{
			// Stored as 1 or 0, the form IsLocalAuthMode treats as nonzero versus zero.
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(BaseUtils.RegKeyPath()))
			{
				key?.SetValue("NoServerDebug", value ? 1 : 0);
			}
			OnNoServerDebugChanged?.Invoke(value);
			UpdateAuthModeDisplay();
			Debug($"NoServerDebug={value} に設定しました。"
				+ $"（{(value ? "ローカル認証モード" : "サーバー認証モード")}）");
		}
		#endregion


		#endregion

		private void BtnOk_Click(object sender, EventArgs e)
		{
			// Returns early only when both fields are blank; if just one is filled, both are
			// saved, including the blank one. Because the designer gives this button
			// DialogResult.OK, a modal form still closes after this handler returns.
			if (string.IsNullOrWhiteSpace(TxtEMail.Text)
					&& string.IsNullOrWhiteSpace(TxtUserName.Text))
					return;
			UserLic.Email = TxtEMail.Text;
			UserLic.UserName = TxtUserName.Text;
			UserLic.SaveToRegistry();
		}
	}
}
