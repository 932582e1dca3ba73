/*
 * Holds the data records for cloud recording: segments, upload queue status and spool entries.
 * Also holds a bandwidth planner that fits measured camera bitrates into 75% of the upload speed
 * and projects storage volumes.
 */
using System.Text.Json.Serialization;
namespace Gallenia.Device.Contracts;
public sealed record CloudRecordingSegment(string Id,Guid CameraId,DateTimeOffset Start,DateTimeOffset End,long Bytes,string Source="cloud");
public sealed record CloudQueueStatus(long QueuedBytes,long LimitBytes,int Pending,string State,DateTimeOffset? LastUpload,string Message,string? Policy=null,long DroppedSegments=0,DateTimeOffset? DroppedAt=null,bool CloudOnly=false);
/// <summary>
/// Cameras without a finite positive rate are dropped, and the rest are admitted cheapest first
/// until the next would pass the limit. For example, upload 10 with cap 0 gives a limit of 7.5, so
/// rates 2, 3 and 4 admit only two cameras. Volumes use the total of all measured rates, not just
/// the admitted ones. 1 Mbps for 86,400 seconds is 10.8 GB, and 75.6 and 324 scale that to seven
/// and thirty days.
/// </summary>
public static class CloudBandwidth{public static CloudSpeedRecommendation Recommend(double uploadMbps,double latencyMs,CloudCameraBandwidth[] cameras,double cap=0){if(!double.IsFinite(uploadMbps)||uploadMbps<0||!double.IsFinite(latencyMs)||latencyMs<0)throw new ArgumentException("Invalid measurement");var list=cameras.Where(c=>double.IsFinite(c.Mbps)&&c.Mbps>0).OrderBy(c=>c.Mbps).ToArray();var limit=Math.Min(uploadMbps,cap>0?cap:uploadMbps)*.75;double used=0;int count=0;foreach(var c in list){if(used+c.Mbps>limit)break;used+=c.Mbps;count++;}var total=list.Sum(c=>c.Mbps);string message=list.Length<cameras.Length?"نرخ بعضی دوربین‌ها هنوز اندازه‌گیری نشده است؛ نتیجه کامل نیست.":count<cameras.Length?"پهنای باند کافی نیست؛ جریان سبک‌تر یا نرخ تصویر و بیت‌ریت کمتر انتخاب کنید. کاهش فریم لزوماً مصرف را کم نمی‌کند.":"با ۲۵٪ حاشیه، سرعت فعلی کافی است؛ نوسان شبکه و مصرف سایر کاربران را در نظر بگیرید.";return new CloudSpeedRecommendation(uploadMbps,latencyMs,limit,total,count,total*10.8,total*75.6,total*324,message,list.Take(count).ToArray());}}
public sealed record CloudSpoolEntry(string Id,Guid CameraId,int Channel,DateTimeOffset Start,DateTimeOffset End,long Bytes,string File,string? UploadId=null,int Failures=0,DateTimeOffset? RetryAt=null,DateTimeOffset? OwnerClaimedAt=null);
