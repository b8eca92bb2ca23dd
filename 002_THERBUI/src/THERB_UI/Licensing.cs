/*
 * Compares today's date with an expiry date built into the code to decide whether the plugin may
 * keep working. LicenseService.Evaluate sorts the gap into Expired, ExpiringSoon or Valid and
 * returns a LicenseResult. The Grasshopper extension method turns that result into a warning or
 * error on the component and returns a boolean that callers such as the THERB component use to
 * decide whether to produce output.
 */
using System;
using System.Globalization;
using Grasshopper.Kernel;

namespace THERB.Utils.Licensing
{
    /// <summary>
    /// プラグインに埋め込む有効期限（自動調整しない／OS時刻を使用）
    /// </summary>
    public static class LicenseConfig
    {
        // ★この値だけ「ソース書き換え＋再ビルド」で更新してください
        public static readonly DateTime ExpiryDate = new DateTime(2027, 3, 31);

        // 期限切れ／直近N日の警告日数
        public const int WarningDaysBeforeExpiry = 30;
    }
}

namespace THERB.Utils.Licensing
{
    /// <summary>
    /// 有効期限の評価結果
    /// </summary>
    public sealed class LicenseResult
    {
        /// <summary>
        /// Evaluate sets the init-only properties once, and they cannot be changed after the object
        /// is created.
        /// </summary>
        public LicenseState State { get; init; }     // Valid / ExpiringSoon / Expired
        public int? DaysLeft { get; init; }          // 残日数（切り上げ表示）
        public string Message { get; init; }         // UI向けメッセージ
        public DateTime ExpiryDate { get; init; }    // 埋め込み有効期限
    }
    public static class LicenseService
    {
        /// <summary>
        /// 今日（OS時刻）で有効期限を評価
        /// </summary>
        public static LicenseResult Evaluate(DateTime expiryDate, int warningDays = LicenseConfig.WarningDaysBeforeExpiry, DateTime? now = null)
        {
            // Both dates are cut to midnight, so all comparisons count whole days. The optional
            // now argument replaces the system date when it is given.
            var today = (now ?? DateTime.Today).Date; // 時刻を切り捨て
            var exp = expiryDate.Date;

            // 期限切れ
            if (today > exp)
            {
                // A license expires only after its expiry date. On the expiry day itself, today
                // equals exp, and the result is ExpiringSoon with 0 days left.
                return new LicenseResult
                {
                    State = LicenseState.Expired,
                    DaysLeft = 0,
                    ExpiryDate = exp,
                    Message = $"The license has expired (expiry date: {exp.ToString("d", CultureInfo.CurrentUICulture)}). " +
                              "Processing is stopped."
                };
            }

            // 直近警告（expiry より warningDays 日以内）
            if (today >= exp.AddDays(-warningDays))
            {
                // Both values are midnight dates, so the difference is already a whole number of
                // days. With a warning window of 30, a date 30 days before expiry gives
                // ExpiringSoon with 30 left, and 31 days before gives Valid with DaysLeft 31.
                int left = (int)Math.Ceiling((exp - today).TotalDays);
                return new LicenseResult
                {
                    State = LicenseState.ExpiringSoon,
                    DaysLeft = left,
                    ExpiryDate = exp,
                    Message = $"The license will expire in {left} day(s) (expiry date: {exp.ToString("d", CultureInfo.CurrentUICulture)}). " +
                              "Please contact the developer to renew the license."
                };
            }

            // 有効
            return new LicenseResult
            {
                State = LicenseState.Valid,
                DaysLeft = (int)Math.Ceiling((exp - today).TotalDays),
                ExpiryDate = exp
            };
        }
    }
}

namespace THERB.Utils.Licensing
{
    /// <summary>
    /// Grasshopper 向け拡張：有効期限チェック→赤文字表示/処理停止
    /// </summary>
    public static class GrasshopperLicenseExtensions
    {
        public static bool CheckAndReportLicense(
            this GH_Component component,
            DateTime expiryDate,
            int warningDays = LicenseConfig.WarningDaysBeforeExpiry,
            DateTime? now = null)
        {
            var result = LicenseService.Evaluate(expiryDate, warningDays, now);

            // Expired adds an error and returns false. ExpiringSoon adds a warning but returns
            // true. Valid falls to the default branch and returns true without adding any message.
            switch (result.State)
            {
                case LicenseState.ExpiringSoon:
                    component.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, result.Message);
                    return true;

                case LicenseState.Expired:
                    component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, result.Message);
                    return false;

                default:
                    return true;
            }
        }
    }
}
