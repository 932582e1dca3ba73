/*
 * Collects the admin password, its confirmation and a time zone for the setup wizard, storing them
 * in the shared WizardSetup. Each password or confirmation edit reruns Revalidate, which updates
 * the hint, CanContinue and the stored password together.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class AdminStepViewModel : WizardStepViewModel
{
    private readonly WizardSetup _setup;

    public AdminStepViewModel(WizardSetup setup)
    {
        _setup = setup;
        TimeZones = new[] { "Asia/Tehran", "Asia/Dubai", "Europe/Istanbul", "UTC" };
        // Set on the fields directly, so no change handler runs here.
        _password = "";
        _confirm = "";
        _timeZone = "Asia/Tehran";
    }

    public override string Title => "حساب مدیر و زمان";

    public override string Subtitle =>
        "برای ورود به تنظیمات دستگاه یک رمز قوی تعیین کنید.";

    public IReadOnlyList<string> TimeZones { get; }

    public override System.Threading.Tasks.Task OnEnterAsync()
    {
        Revalidate();
        return System.Threading.Tasks.Task.CompletedTask;
    }

    private void Revalidate()
    {
        // Empty password shows no hint; a failed PasswordSecurity check outranks a mismatch, which
        // is only reported once Confirm has text.
        Hint = Password.Length == 0
            ? null
            : !PasswordSecurity.IsValid(Password)
                ? "رمز باید دست‌کم ۶ نویسه باشد."
                : Confirm.Length > 0 && Confirm != Password
                    ? "تکرار رمز با رمز یکسان نیست."
                    : null;

        // An empty confirmation shows no hint yet still blocks continuing.
        CanContinue = Hint is null && PasswordSecurity.IsValid(Password) && Confirm == Password;
        // Cleared when invalid, so the setup never keeps an earlier valid password.
        _setup.AdminPassword = CanContinue ? Password : "";
    }

    [ObservableProperty]
    private string _password;

    partial void OnPasswordChanged(string value) => Revalidate();

    [ObservableProperty]
    private string _confirm;

    partial void OnConfirmChanged(string value) => Revalidate();

    [ObservableProperty]
    private string _timeZone;

    partial void OnTimeZoneChanged(string value) => _setup.TimeZone = value;

    [ObservableProperty]
    private string? _hint;
}
