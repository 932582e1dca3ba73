using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

// یک سطر از تابلو — در یک نگاه می شود دید کجا راه افتاد و کجا کج شد.
public sealed partial class StreamTestStepRow : ObservableObject
{
    public required string Id { get; init; }

    [ObservableProperty] private string _title = "";
    [NotifyPropertyChangedFor(nameof(IsOk))]
    [NotifyPropertyChangedFor(nameof(IsFailed))]
    [NotifyPropertyChangedFor(nameof(IsRunning))]
    [NotifyPropertyChangedFor(nameof(IsWarning))]
    [NotifyPropertyChangedFor(nameof(IsIdle))]
    [ObservableProperty] private string _state = "pending";   // pending | running | ok | failed | warning | skipped
    [NotifyPropertyChangedFor(nameof(HasNote))]
    [ObservableProperty] private string _note = "";

    public bool IsOk => State == "ok";
    public bool IsFailed => State == "failed";
    public bool IsRunning => State == "running";
    public bool IsWarning => State == "warning";
    /// <summary>
    /// A skipped step is shown the same way as one that has not started.
    /// </summary>
    public bool IsIdle => State is "pending" or "skipped";
    public bool HasNote => Note.Length > 0;
}

// تابلوی آزمایش اتصالِ پخش: مراحل یکی یکی، و در آخر یک جمع بندی؛
// اگر مشکلی باشد، یک جمله با راه حل و جزئیاتی که می شود باز کرد.
public sealed partial class StreamTestViewModel : ObservableObject
{
    private readonly AgentClient _agent;
    private string? _id;

    [ObservableProperty] private bool _running;
    [NotifyPropertyChangedFor(nameof(Failed))]
    [NotifyPropertyChangedFor(nameof(Passed))]
    [ObservableProperty] private bool _done;
    [NotifyPropertyChangedFor(nameof(Failed))]
    [NotifyPropertyChangedFor(nameof(Passed))]
    [ObservableProperty] private bool _ok;

    [NotifyPropertyChangedFor(nameof(HasSummary))]
    [ObservableProperty] private string _summary = "";

    // چرا آزمایش راه نیفتاد — وقتی پر می شود که آزمایش به مشکلی بخورد.
    [NotifyPropertyChangedFor(nameof(HasProblem))]
    [ObservableProperty] private string _problemMessage = "";
    [ObservableProperty] private string _problemHint = "";
    [NotifyPropertyChangedFor(nameof(HasDetails))]
    [ObservableProperty] private string _problemDetails = "";
    [ObservableProperty] private bool _showDetails;

    public ObservableCollection<StreamTestStepRow> Steps { get; } = new();

    public StreamTestViewModel(AgentClient agent) => _agent = agent;

    [RelayCommand]
    private void ToggleDetails() => ShowDetails = !ShowDetails;

    public bool HasProblem => ProblemMessage.Length > 0;
    public bool HasDetails => ProblemDetails.Length > 0;
    public bool HasSummary => Summary.Length > 0;

    /// <summary>
    /// Failed and Passed stay false while the test runs; both depend on Done.
    /// </summary>
    public bool Failed => Done && !Ok;
    public bool Passed => Done && Ok;

    public async Task RunAsync(StreamTestRequest request)
    {
        Running = true;
        Done = false;
        Ok = false;
        Summary = Loc.T("در حال آزمایش اتصال…");

        try
        {
            var started = await _agent.StartStreamTestAsync(request);
            // PollOnceAsync does nothing until this Id is stored.
            _id = started.Id;

            // هر ثانیه یک نگاه؛ حدّاکثر ۶۰ ثانیه — بیشتر از این، مکالهمه در جای گیر
            // کرده است و تابلو باید پایان را اعلام کند، نه اینکه همین جا ساکت بماند.
            for (int i = 0; i < 60 && !Done; i++)
            {
                await Task.Delay(1000);
                await PollOnceAsync();
            }

            // Reached after 60 polls, at least 60 seconds, with no finished result. Ok stays
            // false, so Failed becomes true.
            if (!Done)
            {
                Done = true;
                Summary = Loc.T("آزمایش بیش از حد طول کشید.");
            }
        }
        catch (AgentApiException e)
        {
            Done = true;
            Ok = false;
            ProblemMessage = Loc.T(e.Message);
            // Summary is cleared so that ProblemMessage is the only verdict shown.
            Summary = "";
        }
        catch (Exception)
        {
            Done = true;
            Ok = false;
            ProblemMessage = Loc.T("آزمایش اتصال انجام نشد.");
            Summary = "";
        }
        finally
        {
            Running = false;
        }
    }

    private async Task PollOnceAsync()
    {
        if (_id == null) return;

        StreamTestResult? result;
        // A failed poll is skipped, not thrown; if every poll fails, the run ends only through the
        // 60-poll timeout.
        try { result = await _agent.GetStreamTestAsync(_id); }
        catch { return; }   // یک پاسخِ ناقص، آزمایش را نمی اندازد

        if (result == null) return;

        foreach (var step in result.Steps)
        {
            // Rows are matched by step Id and never removed, so a step missing from a later result
            // keeps its last state.
            var row = Steps.FirstOrDefault(s => s.Id == step.Id);
            if (row == null)
            {
                // برچسب را یک بار، همان وقت که سطر ساخته می شود، ترجمه می کند.
                row = new StreamTestStepRow { Id = step.Id, Title = Loc.T(step.Title) };
                Steps.Add(row);
            }
            // State and Note are refreshed on every poll, while Title is fixed when the row is
            // created.
            row.State = step.State;
            row.Note = string.IsNullOrEmpty(step.Note) ? "" : Loc.T(step.Note);
        }

        if (!result.Done) return;

        Ok = result.Ok;
        Summary = string.IsNullOrEmpty(result.Summary) ? "" : Loc.T(result.Summary);
        ProblemMessage = result.Problem == null ? "" : Loc.T(result.Problem.Message);
        ProblemHint = result.Problem == null ? "" : Loc.T(result.Problem.Hint);
        ProblemDetails = result.Problem == null ? "" : string.Join(Environment.NewLine, result.Problem.Details);
        // Done is set last so that when the loop in RunAsync sees it, Ok, Summary and the problem
        // fields are already final.
        Done = true;
    }
}
