/*
 * Tracks attached disks, prepares new ones for recording, and shows alert settings for each
 * camera. A five-second poll calls RefreshStorageInventoryAsync, which rebuilds the volume cards
 * and the list of new disks and checks that the disk picked in the prepare dialog still matches.
 * ConfirmStoragePrepareAsync starts a prepare job on the agent, and ResumeStorageJobAsync follows
 * it until it ends. The job is also picked up again when polling restarts and the job is still
 * running. On the alerts side, RefreshAlertMatrix filters the camera matrix, cuts out the current
 * page and loads that page's snapshot thumbnails in the background.
 */
using System.Collections.Concurrent; using System.Collections.ObjectModel; using System.ComponentModel; using System.Globalization; using System.IO; using System.Linq; using System.Net; using System.Net.Http.Json; using System.Net.Mail; using System.Net.Sockets; using System.Reflection; using System.Runtime.InteropServices; using System.Text.RegularExpressions; using Avalonia.Media; using Avalonia.Media.Imaging; using Avalonia.Threading; using CommunityToolkit.Mvvm.ComponentModel; using CommunityToolkit.Mvvm.Input; using Gallenia.Device.Contracts; using Gallenia.Device.UI.Services;
namespace Gallenia.Device.UI.ViewModels; public sealed partial class WorkspaceViewModel : PageViewModel {
 public ObservableCollection<NewDiskViewModel> NewDisks{get;}=new();
 public bool CanPrepareStorage=>_shell.IsAdmin&&!_shell.IsContainer;
 public bool StoragePollingActive=>_storagePolling!=null;
 public string NewDiskCount=>PersianDisplay.Digits($"{NewDisks.Count} هارد");
 public bool StorageConfirmVisible=>!StoragePreparing&&!StoragePrepareFinished;
 public bool CanDismissStorage=>!StoragePreparing;
 /// <summary>
 /// Confirming needs admin rights outside a container, an open dialog that is not busy or finished,
 /// and a selected disk still present in NewDisks. When the disk asks for confirmation, the typed
 /// text must also equal its erase challenge exactly.
 /// </summary>
 public bool CanConfirmStorage=>CanPrepareStorage&&StorageConfirmVisible&&PrepareDisk is{} disk&&NewDisks.Any(d=>SameDisk(d.Info,disk.Info))&&(!disk.RequiresConfirmation||EraseText==disk.EraseChallenge);
 public string StoragePreparePercentText=>PersianDisplay.Digits($"{StoragePreparePercent:0}٪");
 public string StorageDismissText=>StoragePrepareFinished?"بستن":"انصراف";
 /// <summary>
 /// Disks are matched on path, serial, size and model together. A different disk plugged into the
 /// same path counts as a new disk, so a selection made for the old one cannot carry over.
 /// </summary>
 static bool SameDisk(DiskInfo a,DiskInfo b)=>a.Path==b.Path&&a.Serial==b.Serial&&a.SizeBytes==b.SizeBytes&&a.Model==b.Model;
 void NotifyStorageConfirmation() {OnPropertyChanged(nameof(CanConfirmStorage));OnPropertyChanged(nameof(CanDismissStorage));OnPropertyChanged(nameof(StorageConfirmVisible));OnPropertyChanged(nameof(StorageDismissText));ConfirmStoragePrepareCommand.NotifyCanExecuteChanged();CloseStoragePrepareCommand.NotifyCanExecuteChanged();}
 /// <summary>
 /// Raising the version counters makes late results from earlier loads show up as stale. Polling is
 /// stopped here, so the storage view must call SetStorageActive(true) again afterwards.
 /// </summary>
 void ResetStorageSession() { _storageEditorVersion++;_lostRangeVersion++;CameraStorageLoaded=false;CameraStorageError=null;RecordingOnFallback=false;LostStorageRanges=Array.Empty<LostStorageRange>();StorageIncidentRows=Array.Empty<string>();StorageLogOpen=false;StorageLogError=null;_storageLogVersion++;CurrentRecordingDisk="—";OrderedFallbackDisks.Clear();SetStorageActive(false);_incidentsLoadedAt=DateTimeOffset.MinValue;StoragePrepareOpen=false;EraseText="";NetworkDiskOpen=false;NetworkDiskUsername=NetworkDiskPassword=NetworkDiskAddress=NetworkDiskName="";NetworkDisks.Clear();OnPropertyChanged(nameof(CanManageNetworkDisks));OnPropertyChanged(nameof(CanPrepareStorage));foreach(var disk in NewDisks)disk.RefreshPermissions();NotifyStorageConfirmation();}
 /// <summary>
 /// Calling this more than once with true is harmless, because the early return keeps a single
 /// polling loop and a single token source.
 /// </summary>
 public void SetStorageActive(bool active) {
  if(!active){_storagePolling?.Cancel();_storagePolling?.Dispose();_storagePolling=null;return;}
  if(_storagePolling!=null)return;
  _storagePolling=new CancellationTokenSource();var ct=_storagePolling.Token;_=PollStorageAsync(ct);
  // A prepare job the agent still reports as running is followed again on the new token, so
  // progress comes back after the page is reopened.
  if(_storageJob is{State:"running"}&&CanPrepareStorage)_=ResumeStorageJobAsync(ct);
 }
 /// <summary>
 /// The first refresh runs only after five seconds. A failure other than cancellation sets a notice
 /// and the loop keeps going, so a passing agent outage never ends polling.
 /// </summary>
 async Task PollStorageAsync(CancellationToken ct) { try { while(true){await Task.Delay(TimeSpan.FromSeconds(5),ct);try{await RefreshStorageInventoryAsync(false,ct);}catch(OperationCanceledException)when (ct.IsCancellationRequested){return;}catch(Exception){ StorageNotice="ارتباط با هاردها موقتاً قطع است؛ تلاش دوباره ادامه دارد."; }} }catch(OperationCanceledException)when(ct.IsCancellationRequested){} }
 public async Task RefreshStorageInventoryAsync(bool refreshVolumes,CancellationToken ct=default) {
  // The semaphore lets only one refresh run at a time, whether it comes from polling, a finished
  // job or a direct call, so NewDisks and Volumes are never rebuilt by two refreshes at once.
  await _storageRefreshGate.WaitAsync(ct);
  try{
   var disks=await Agent.GetDisksAsync(ct);ct.ThrowIfCancellationRequested();
   var eligible=disks.Where(NewDiskViewModel.IsEligible).ToArray();
   var previous=_storageInventory?.Where(NewDiskViewModel.IsEligible).ToArray();
   // On the first load there is no previous inventory, so both counts are zero and no "found"
   // notice appears for disks that were already attached.
   int added=previous==null?0:eligible.Count(d=>!previous.Any(p=>SameDisk(d,p))),removed=previous==null?0:previous.Count(p=>!eligible.Any(d=>SameDisk(d,p)));
   // The comparison follows list order and includes each disk's health fingerprint. A reordered
   // list, a new volume id or a health change all count as a change and cause the storage summary
   // to be fetched again.
   bool volumeChanged=_storageInventory==null||!disks.Select(d=>(d.Path,d.IsThisDeviceVolume,d.GalleniaVolume?.VolumeId,DiskHealthViewModel.Fingerprint(d))).SequenceEqual((_storageInventory).Select(d=>(d.Path,d.IsThisDeviceVolume,d.GalleniaVolume?.VolumeId,DiskHealthViewModel.Fingerprint(d))));
   // For example, two new disks and one removed disk give both phrases joined by the Persian
   // comma. The notice stays for ten seconds and is then cleared by a later refresh that sees no
   // change.
   if(added>0||removed>0){StorageNotice=PersianDisplay.Digits(string.Join("، ",new[]{added>0?$"{added} هارد شناسایی شد":null,removed>0?$"{removed} هارد از فهرست خارج شد":null}.OfType<string>()));_storageNoticeUntil=DateTimeOffset.UtcNow.AddSeconds(10);}
   else if(DateTimeOffset.UtcNow>=_storageNoticeUntil)StorageNotice=null;
   // The inventory is saved only after this call. If fetching storage fails, the next poll still
   // compares against the old list and detects the change again.
   var storage=refreshVolumes||volumeChanged?await Agent.GetStorageAsync(ct):null;ct.ThrowIfCancellationRequested();
   _storageInventory=disks;
   if(refreshVolumes||volumeChanged){
    StorageCapacity=PersianDisplay.Size(storage?.Total??0);
    StorageCalculator.SetInitialCapacity(storage?.Total??0);
    StorageUsed=PersianDisplay.Size(storage?.Used??0);
    StorageRetention=storage?.EstimatedRetentionDays is {} days?PersianDisplay.Digits($"{days:0.#} روز"):"نامشخص";
    Volumes.Clear();foreach(var volume in storage?.Volumes??Array.Empty<StorageVolumeInfo>())Volumes.Add(new DiskCardViewModel(volume,disks.FirstOrDefault(d=>d.Path==volume.DiskPath),storage?.EstimatedRetentionDays));
   }
   // A row is dropped when its disk is gone or changed, or when that disk already backs a volume
   // card, because a prepared disk is no longer new.
   foreach(var row in NewDisks.Where(r=>!eligible.Any(d=>SameDisk(d,r.Info))||Volumes.Any(v=>v.RawDiskPath==r.Info.Path)).ToArray())NewDisks.Remove(row);
   // Rows that already exist are updated in place rather than replaced, which keeps the same row
   // objects in the bound list.
   foreach(var disk in eligible.Where(d=>!Volumes.Any(v=>v.RawDiskPath==d.Path))){var row=NewDisks.FirstOrDefault(r=>SameDisk(r.Info,disk));if(row==null)NewDisks.Add(new NewDiskViewModel(this,disk));else row.Update(disk);}
   OnPropertyChanged(nameof(NewDiskCount));
   await RefreshNetworkDisksAsync(ct);
   // While the prepare dialog can still be confirmed, the chosen disk is checked against the new
   // inventory. If its data, USB state or contents changed, the selection is rebuilt and the erase
   // text cleared, so the user must confirm again.
   if(StorageConfirmVisible&&PrepareDisk is{} selected){var current=eligible.FirstOrDefault(d=>SameDisk(d,selected.Info));if(current==null)StoragePrepareError="هارد جدا شده یا در حال استفاده است؛ دوباره از فهرست انتخاب کنید.";else if(current.HasData!=selected.Info.HasData||current.IsUsb!=selected.Info.IsUsb||!(current.Contents??Array.Empty<string>()).SequenceEqual(selected.Info.Contents??Array.Empty<string>())){PrepareDisk=new NewDiskViewModel(this,current);EraseText="";StoragePrepareError="محتوای هارد تغییر کرده است؛ مشخصات را دوباره تأیید کنید.";}}
   NotifyStorageConfirmation();
  } finally { _storageRefreshGate.Release(); }
 }
 /// <summary>
 /// Each opening copies the disk into a new row and clears progress, error and erase text from any
 /// earlier run.
 /// </summary>
 public void OpenStoragePrepare(NewDiskViewModel disk) { if(UiPlatform.IsBrowser||!CanPrepareStorage||StoragePreparing)return;PrepareDisk=new NewDiskViewModel(this,disk.Info);EraseText="";StoragePrepareError=null;StoragePrepareMessage="";StoragePrepareFinished=StoragePrepareSucceeded=false;StoragePreparePercent=0;StoragePrepareOpen=true;NotifyStorageConfirmation(); }
 [RelayCommand(CanExecute=nameof(CanDismissStorage))] void CloseStoragePrepare() { StoragePrepareOpen=false;EraseText=""; }
 /// <summary>
 /// The command checks CanConfirmStorage again at run time, because inventory refreshes can change
 /// it after the button was enabled.
 /// </summary>
 [RelayCommand(CanExecute=nameof(CanConfirmStorage))] async Task ConfirmStoragePrepareAsync() { if(!CanConfirmStorage||PrepareDisk is not {} disk)return;StoragePreparing=true;StoragePrepareError=null;StoragePrepareMessage="شروع آماده\u200Cسازی";var selected=disk.Info;
  // Progress is followed here only while polling is active. Otherwise SetStorageActive resumes the
  // job later, using the stored _storageJob.
  try { _storageJob=await Agent.PrepareDisksAsync(new PrepareDisksRequest(new[]{selected.Path},disk.RequiresConfirmation,new[]{new DiskIdentity{Serial=selected.Serial??"",DevicePath=selected.Path}}));if(_storagePolling is{} poll)await ResumeStorageJobAsync(poll.Token); }
  catch(AgentApiException ex){FinishStorageError(ex.Message);} catch(Exception){FinishStorageError("پاسخ شروع عملیات دریافت نشد؛ پیش از تلاش دوباره وضعیت هارد را بررسی کنید.");} }
 async Task ResumeStorageJobAsync(CancellationToken ct) {
  // Only one observer follows the job at a time. A second caller waits in 50 ms steps until the
  // first one releases the flag in its finally block.
  try { while(_observingStorageJob&&!ct.IsCancellationRequested)await Task.Delay(50,ct); }catch(OperationCanceledException)when(ct.IsCancellationRequested){return;}
  if(_storageJob==null||ct.IsCancellationRequested)return;
  _observingStorageJob=true;
  // The callback stores each update, so _storageJob always holds the latest state for a later
  // resume. Success means the final state is "done". Volumes are reloaded afterwards so the
  // prepared disk moves from the new list to the cards.
  try{ var status=await Agent.WaitForDiskJobAsync(_storageJob,job=>{_storageJob=job;StoragePreparePercent=job.Percent;StoragePrepareMessage=PersianDisplay.Digits(job.Message??"در حال آماده\u200Cسازی");},ct,()=>StoragePrepareMessage="ارتباط موقتاً قطع است؛ عملیات روی دستگاه ادامه دارد.");StoragePreparing=false;StoragePrepareFinished=true;StoragePrepareSucceeded=status.State=="done";if(!StoragePrepareSucceeded)StoragePrepareError=status.Message??"آماده\u200Cسازی انجام نشد.";try{await RefreshStorageInventoryAsync(true,ct);}catch(OperationCanceledException)when(ct.IsCancellationRequested){}catch(Exception){StoragePrepareError="عملیات پایان یافت؛ تازه\u200Cسازی فهرست انجام نشد. صفحه را دوباره باز کنید.";} }
  catch(OperationCanceledException)when(ct.IsCancellationRequested){}catch(Exception){FinishStorageError("وضعیت عملیات در دسترس نیست؛ اتصال سرویس و هارد را بررسی کنید.");} finally{_observingStorageJob=false;} }
 /// <summary>
 /// Sets the dialog to finished and failed, which turns the dismiss button into "close".
 /// </summary>
 void FinishStorageError(string message) {StoragePreparing=false;StoragePrepareFinished=true;StoragePrepareSucceeded=false;StoragePrepareError=message;}
 /// <summary>
 /// Built on first access. The delegates let the alarms view read the current agent, license and
 /// recipients each time and switch to the license tab.
 /// </summary>
 AlarmsViewModel? _alarms; public AlarmsViewModel Alarms{get{if(_alarms!=null)return _alarms;_alarms=new AlarmsViewModel(()=>Agent,()=>License,()=>SelectedSystemTab=(int)SystemSettingsTab.License,()=>MelbeliaRecipients,_shell.ShowArmState);_alarms.RefreshLicense();return _alarms;}}
 public bool AlarmsLicensed=>License is {} license&&ModuleFeatures.Has(license,"alarm");
 public bool LegacyAlerts=>!AlarmsLicensed;
 public ObservableCollection<MelbeliaRecipientRow> MelbeliaRecipients{get;}=new();public bool MelbeliaBotKnown=>MelbeliaBotLabel.Contains('@');
 static string DefaultDeviceName(string name)=>name=="پاتیکا"&&Loc.Language!="fa"?Loc.Language=="ar"?"باتيكا":"Gallenia":name;
 public ObservableCollection<AlertRuleRow> AlertRules{get;}=new();
 public ObservableCollection<AlertRuleRow> AlertMatrixColumns{get;}=new();
 public ObservableCollection<AlertMatrixRow> AlertMatrix{get;}=new();public bool NoAlertCameras=>AlertsLoaded&&AlertMatrix.Count==0;
 public ObservableCollection<AlertMatrixFilter> AlertFilters{get;}=new();
 /// <summary>
 /// This is ceiling division with a floor of one page. With 25 matches and a page size of 10,
 /// (25+9)/10 gives 3 pages, and with no matches there is still 1 page.
 /// </summary>
 public int AlertPageCount=>Math.Max(1,(_alertFiltered.Length+AlertPageSize-1)/AlertPageSize);
 public bool CanPreviousAlertPage=>AlertPage>0;
 public bool CanNextAlertPage=>AlertPage+1<AlertPageCount;
 public bool HasAlertPages=>AlertPageCount>1;public bool NoAlertMatches=>AlertsLoaded&&AlertMatrix.Count>0&&_alertFiltered.Length==0;
 public string AlertPageText=>PersianDisplay.Digits(string.Create(CultureInfo.InvariantCulture,$"صفحهٔ {AlertPage+1} از {AlertPageCount}"));
 public string AlertMatchText=>PersianDisplay.Digits(_alertFiltered.Length==AlertMatrix.Count?$"{AlertMatrix.Count} دوربین":$"{_alertFiltered.Length} از {AlertMatrix.Count} دوربین");
 [RelayCommand] void PreviousAlertPage(){if(CanPreviousAlertPage){AlertPage--;RefreshAlertMatrix();}}
 [RelayCommand] void NextAlertPage(){if(CanNextAlertPage){AlertPage++;RefreshAlertMatrix();}}
 /// <summary>
 /// The page is clamped after filtering, so a narrower search can never leave the view on a page
 /// past the end. Only the visible page gets snapshot loading.
 /// </summary>
 public void RefreshAlertMatrix(bool resetPage=false){string query=AlertScheduleRow.Latin(AlertSearch.Trim());AlertMatrixFilter? filter=AlertFilter;_alertFiltered=AlertMatrix.Where(row=>row.Matches(query)&&(filter?.Matches(row)??true)).ToArray();if(resetPage)AlertPage=0;AlertPage=Math.Clamp(AlertPage,0,AlertPageCount-1);AlertMatrixPage=_alertFiltered.Skip(AlertPage*AlertPageSize).Take(AlertPageSize).ToArray();foreach(var name in new[]{nameof(AlertPageCount),nameof(CanPreviousAlertPage),nameof(CanNextAlertPage),nameof(HasAlertPages),nameof(NoAlertMatches),nameof(AlertPageText),nameof(AlertMatchText)})OnPropertyChanged(name);_=LoadAlertSnapshotsAsync(AlertMatrixPage);}
 /// <summary>
 /// At most four downloads run at once. SnapshotRequested stops repeat requests across page
 /// changes. A bitmap is thrown away if the session changed or the row left the matrix, and a
 /// failure clears the flag so a later page view tries again.
 /// </summary>
 async Task LoadAlertSnapshotsAsync(IReadOnlyList<AlertMatrixRow> rows) { var session=_shell.Session;using var gate=new SemaphoreSlim(4);await Task.WhenAll(rows.Where(r=>r.Snapshot==null&&!r.SnapshotRequested).Select(async row=>{row.SnapshotRequested=true;await gate.WaitAsync();try{try{var bytes=await Agent.GetCameraSnapshotAsync(row.Channel);var bitmap=await Task.Run(()=>{using var stream=new MemoryStream(bytes);return Bitmap.DecodeToWidth(stream,144,BitmapInterpolationMode.HighQuality);});if(session!=_shell.Session||!AlertMatrix.Contains(row)){bitmap.Dispose();return;}row.Snapshot=bitmap;}catch(Exception){row.SnapshotRequested=false;}}finally{gate.Release();}})); }
 /// <summary>
 /// The previously chosen filter is kept by its key. If its rule column no longer exists, the
 /// filter falls back to "all".
 /// </summary>
 void BuildAlertFilters() { var selected=AlertFilter?.Key;AlertFilters.Clear();AlertFilters.Add(new AlertMatrixFilter("all","همهٔ دوربین\u200Cها",null));AlertFilters.Add(new AlertMatrixFilter("any","دارای اعلان فعال",null));AlertFilters.Add(new AlertMatrixFilter("none","بدون اعلان فعال",null));foreach(var column in AlertMatrixColumns)AlertFilters.Add(new AlertMatrixFilter("rule:"+column.Category,"فعال: "+column.Name,column));_alertFilter=AlertFilters.FirstOrDefault(f=>f.Key==selected)??AlertFilters[0];OnPropertyChanged(nameof(AlertFilter));}
 public ObservableCollection<AlertScheduleRow> QuietSchedule{get;}=new();
 public ObservableCollection<AlertHistoryRow> AlertHistory{get;}=new();public bool NoAlertHistory=>AlertHistory.Count==0;
 public bool HasMelbeliaRecipients=>MelbeliaRecipients.Count>0;
 /// <summary>
 /// Counts only selected recipients, not all listed ones.
 /// </summary>
 public string RecipientCount=>PersianDisplay.Digits(MelbeliaRecipients.Count(r=>r.Selected).ToString())+" گیرندهٔ انتخاب\u200Cشده";
 /// <summary>
 /// The bot username is wrapped as left-to-right text so the "@" stays in front of it inside the
 /// right-to-left interface.
 /// </summary>
 [RelayCommand] Task CheckMelbeliaAsync() => ModuleAction(async ct=>{MelbeliaBotLabel=Bidi.Ltr("@"+(await Agent.CheckMelbeliaAsync(ct)).Username);ModuleMessage="ربات تأیید شد.";});
}
