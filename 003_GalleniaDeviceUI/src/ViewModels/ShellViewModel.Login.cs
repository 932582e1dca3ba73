/*
 * Holds the observable state behind the shell's login, license prompt, account recovery and
 * password change screens as fields of the partial ShellViewModel. The CommunityToolkit source
 * generator turns each field marked ObservableProperty into a public property that raises change
 * notifications for bindings. That property drops the underscore and capitalizes the name, so
 * _loginBusy becomes LoginBusy. The state starts on the login view, with Section set to "Login"
 * and ShowLogin set to true.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class ShellViewModel
{
    [ObservableProperty] string? _usageServerName;
    [ObservableProperty] IBrush? _usageServerColor;
    /// <summary>
    /// Changing SetupCompleted also raises change notifications for IsMainApp, ShowPowerMenu and
    /// CanControlSystem, so bindings to those properties refresh when it flips.
    /// </summary>
    [NotifyPropertyChangedFor(nameof(IsMainApp))] [NotifyPropertyChangedFor(nameof(ShowPowerMenu))] [NotifyPropertyChangedFor(nameof(CanControlSystem))] [ObservableProperty] bool _setupCompleted;
    [ObservableProperty] string _section = "Login";
    /// <summary>
    /// Session is nullable and starts null until a LoginResponse is assigned.
    /// </summary>
    [ObservableProperty] LoginResponse? _session;
    [ObservableProperty] bool _showDeveloperAbout;
    [ObservableProperty] bool _showLogin = true;
    [ObservableProperty] bool _showRecovery;
    /// <summary>
    /// The text inputs default to empty strings rather than null, so bound text boxes start blank.
    /// </summary>
    [ObservableProperty] string _loginUsername = "";
    [ObservableProperty] string _loginPassword = "";
    [ObservableProperty] string _loginError = "";
    [ObservableProperty] bool _loginBusy;
    [ObservableProperty] string? _licenseWarning;
    [ObservableProperty] bool _licensePromptOpen;
    [ObservableProperty] string _licensePromptSerial = "";
    [ObservableProperty] string _licensePromptText = "";
    [ObservableProperty] string? _licensePromptMessage;
    [ObservableProperty] bool _licensePromptBusy;
    [ObservableProperty] bool _licensePromptDemoAvailable;
    [ObservableProperty] bool _licensePromptOnline = true;
    [ObservableProperty] bool _licensePromptManual;
    [ObservableProperty] string _licensePromptStatus = "";
    [ObservableProperty] string _recoveryUsername = "";
    [ObservableProperty] string _recoveryCode = "";
    [ObservableProperty] string _recoveryPassword = "";
    [ObservableProperty] string _recoveryConfirm = "";
    [ObservableProperty] string _recoveryChallenge = "";
    [ObservableProperty] string _recoverySerial = "";
    [ObservableProperty] string _recoveryStatus = "";
    [ObservableProperty] bool _recoveryBusy;
    [ObservableProperty] bool _showMyPasswordChange;
    [ObservableProperty] bool _passwordChangeBusy;
    [ObservableProperty] string _currentPassword = "";
    [ObservableProperty] string _newPassword = "";
    [ObservableProperty] string _confirmPassword = "";

}
