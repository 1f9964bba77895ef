/// <summary>
/// ライセンスサーバーが返すステータスコード（ResponseBase.Code / HttpRequestError.ErrorCode）。0 = 未確認。
/// </summary>
public enum ServerResponseStatus
{
	OK_FullLic = 2000,
	OK_TrialLic = 2001,     // お試しライセンス登録の成功時に設定される値
	NoLicense = 2010,
	LicTrialExpired = 2011,
	LicFullExpired = 2012,
	AppGradeExpired = 2013, // アプリの最終日を過ぎた（クライアント側で設定）
}
