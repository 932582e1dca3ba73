/*
 * Runs the final setup: asks the agent to prepare the recording disks, follows that job with
 * progress, then sends the admin password, time zone, disks and cameras to complete setup and
 * hands back to the shell. Failures end as an Error message instead of escaping, and Retry reruns
 * the whole sequence from disk preparation.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class FinishStepViewModel : WizardStepViewModel
{
    private readonly ShellViewModel _shell;
    private readonly WizardSetup _setup;

    public FinishStepViewModel(ShellViewModel shell, WizardSetup setup)
    {
        _shell = shell;
        _setup = setup;
        _status = "";
    }

    public override string Title => "آماده‌سازی دستگاه";

    public override string Subtitle =>
        "هاردها آماده و دوربین‌ها اضافه می‌شوند. این مرحله چند دقیقه طول می‌کشد.";

    public override async Task OnEnterAsync()
    {
        // Reset so a retry starts without the previous error or completed flag.
        Error = null;
        Completed = false;

        try
        {
            Status = "آماده‌سازی و رمزنگاری هاردها";
            var job = await _shell.Agent.PrepareDisksAsync(new PrepareDisksRequest(
                _setup.RecordingDisks,
                _setup.EraseConfirmed,
                null));
            job = await _shell.Agent.WaitForDiskJobAsync(job, current =>
            {
                // The disk job fills 0 to 80 of the bar; 50 percent shows as 40.
                Progress = current.Percent * 0.8;
                if (current.Message is { Length: > 0 })
                    Status = PersianDisplay.Digits(current.Message);
            });
            // Any end state other than done becomes an InvalidOperationException carrying the job
            // message or a fallback, caught below into Error.
            if (job.State != "done")
                throw new InvalidOperationException(job.Message ?? "آماده‌سازی هارد ناموفق بود");

            Status = "ثبت دوربین‌ها و تنظیمات";
            Progress = 85;
            await _shell.Agent.CompleteSetupAsync(new CompleteSetupRequest(
                _setup.AdminPassword,
                _setup.TimeZone,
                _setup.RecordingDisks,
                _setup.Cameras.Select(c => new SetupCamera(
                    c.Camera.Host,
                    c.Username,
                    c.Password,
                    c.Channel,
                    c.Licensed,
                    c.RecordingEnabled,
                    c.AudioEnabled)).ToList()));

            Progress = 100;
            Status = "دستگاه آماده است";
            Completed = true;
            // The 1.2 second pause leaves the finished state visible before the shell moves on.
            await Task.Delay(1200);
            _shell.ShowAfterSetup(true);
        }
        catch (AgentApiException ex)
        {
            Error = ex.Message;
        }
        catch (InvalidOperationException ex)
        {
            Error = ex.Message;
        }
        catch (Exception)
        {
            // Agent and invalid-operation messages are shown as is; any other failure gets this
            // generic message.
            Error = "آماده‌سازی دستگاه انجام نشد. اتصال هاردها و سرویس دستگاه را بررسی کنید.";
        }
    }

    [RelayCommand]
    private Task RetryAsync() => OnEnterAsync();

    [ObservableProperty]
    private double _progress;

    [ObservableProperty]
    private string _status;

    [ObservableProperty]
    private string? _error;

    [ObservableProperty]
    private bool _completed;
}
