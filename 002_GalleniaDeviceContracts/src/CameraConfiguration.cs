/*
 * Stores camera rows, each pairing a positive channel with a GUID cameraId, as an indented JSON
 * array and keeps a two-way lookup between channels and IDs. Initialize and Save take a per-path
 * gate. Initialize fills in missing IDs and writes back only when it added one. Save refuses to
 * write during a maintenance lease owned by another operation, then writes a temporary file,
 * refreshes the .bak copy and renames over the primary, syncing the directory on Linux after each
 * rename. Order returns copies of the rows with new channel numbers and sorted by channel.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
namespace Gallenia.Device.Contracts;
public static class CameraConfiguration
{
	/// <summary>
	/// Returns the same object for any spelling of the same full path. Because lock is reentrant,
	/// Initialize can call Save while it already holds this gate.
	/// </summary>
	public static object Gate(string path) => CameraConfigurationLock.For(path);
	public static CameraIdentityMap Initialize(string path)
	{
		lock (Gate(path))
		{
			var rows=CameraIdentityMap.ReadRows(path);
			// Passes no operation id, so an active maintenance lease makes Save throw and
			// Initialize fails.
			if(CameraIdentityMap.AssignMissingIds(rows))Save(path,rows,null);
			return new CameraIdentityMap(rows);
		}
	}
	public static void Save(string path,IEnumerable<JsonObject> rows,Guid? maintenanceOperation=null)
	{
		lock(Gate(path))
		{
			var maintenance=CameraMaintenance.Runtime().Read();
			// Any active lease blocks a caller whose operation id differs, including a caller with
			// no id.
			if(maintenance!=null&&maintenance.OperationId!=maintenanceOperation)throw new IOException("Camera maintenance in progress; retry the configuration change.");
			// A caller that gives an operation id must still hold exactly that lease, not merely
			// find no other lease.
			if(maintenanceOperation!=null&&(maintenance==null||maintenance.OperationId!=maintenanceOperation))
				throw new IOException("Camera maintenance lease is no longer active.");
			// Works on deep copies, so filling IDs and serializing never change the caller's rows.
			var array=rows.Select(row=>row.DeepClone().AsObject()).ToArray();
			// Builds the map only to run its checks: duplicate or invalid identities throw before
			// any file is touched.
			CameraIdentityMap.AssignMissingIds(array);new CameraIdentityMap(array);
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
			// The random suffix keeps concurrent temporary names apart, and CreateNew throws
			// rather than reuse an existing file.
			var temporary=path+".tmp-"+Guid.NewGuid().ToString("N");
			try
			{
				using(var fs=new FileStream(temporary,FileMode.CreateNew,FileAccess.Write,FileShare.None))
				{
					// Limits the file to owner read and write before any content is written.
					if(!OperatingSystem.IsWindows())File.SetUnixFileMode(temporary,UnixFileMode.UserRead|UnixFileMode.UserWrite);
					using var w=new StreamWriter(fs,new UTF8Encoding(false));
					// Flush(true) forces the data to disk so the rename below never exposes a
					// partly written file.
					w.Write(new JsonArray(array.Cast<JsonNode?>().ToArray()).ToJsonString(new JsonSerializerOptions{WriteIndented=true}));w.Flush();fs.Flush(true);
				}
				if(File.Exists(path))
				{
					// The backup is also built in a temporary file and renamed, so .bak holds
					// either the previous copy or the new one, never a torn one.
					var backupTemporary=temporary+".bak";
					try
					{
						using(var source=File.OpenRead(path))
						using(var backup=new FileStream(backupTemporary,FileMode.CreateNew,FileAccess.Write,FileShare.None))
						{
							if(!OperatingSystem.IsWindows())File.SetUnixFileMode(backupTemporary,UnixFileMode.UserRead|UnixFileMode.UserWrite);
							source.CopyTo(backup);backup.Flush(true);
						}
						File.Move(backupTemporary,path+".bak",overwrite:true);
						// The backup is also a recovery authority. Its rename must be durable before the
						// primary rename.
						CameraDirectoryDurability.Flush(Path.GetDirectoryName(Path.GetFullPath(path))!);
					}
					finally{if(File.Exists(backupTemporary))File.Delete(backupTemporary);}
				}
				File.Move(temporary,path,true);
				// Rename durability is also directory-entry durability.
				CameraDirectoryDurability.Flush(Path.GetDirectoryName(Path.GetFullPath(path))!);
			}finally{if(File.Exists(temporary))File.Delete(temporary);}
		}
	}
}
public static class CameraDirectoryDurability
{
	[DllImport("libc",SetLastError=true)]private static extern int open(string pathname,int flags);
	[DllImport("libc",SetLastError=true)]private static extern int fsync(int fd);
	[DllImport("libc",SetLastError=true)]private static extern int close(int fd);
	/// <summary>
	/// Builds the flags for the directory open. The value chosen differs between ARM or ARM64 and
	/// other architectures, and a fixed bit is always added.
	/// </summary>
	public static int DirectoryOpenFlags(Architecture architecture)=>
		(architecture==Architecture.Arm||architecture==Architecture.Arm64?0x4000:0x10000)|0x80000;
	public static void Flush(string directory)
	{
		if(!OperatingSystem.IsLinux())return;
		var fd=open(directory,DirectoryOpenFlags(RuntimeInformation.ProcessArchitecture));
		// If the flagged open fails, retries with no flags before giving up.
		if(fd<0)fd=open(directory,0);
		if(fd<0)throw new IOException("Cannot open camera configuration directory for sync.",new Win32Exception(Marshal.GetLastPInvokeError()));
		try
		{
			if(fsync(fd)!=0)
			{
				var error=Marshal.GetLastPInvokeError();if(error is 22 or 95)return;// EINVAL/ENOTSUP
				throw new IOException("Cannot sync camera configuration directory.",new Win32Exception(error));
			}
		}finally{close(fd);}
	}
}
public sealed class CameraIdentityMap
{
	private readonly Dictionary<int,Guid>_byChannel;private readonly Dictionary<Guid,int>_byId;
	public CameraIdentityMap(IEnumerable<JsonObject>rows)
	{
		_byChannel=new();_byId=new();
		foreach(var row in rows)
		{
			// A missing channel reads as 0 and is then rejected like any non-positive channel.
			var channel=row["channel"]?.GetValue<int>()??0;
			// The TryAdd calls short-circuit, so a duplicate channel fails before its ID is
			// recorded.
			if(channel>0&&Guid.TryParse(row["cameraId"]?.GetValue<string>(),out var id)&&id!=Guid.Empty&&_byChannel.TryAdd(channel,id)&&_byId.TryAdd(id,channel))continue;
			throw new InvalidDataException("Camera identities and positions must be valid and unique.");
		}
	}
	public Guid Id(int channel)=>_byChannel.TryGetValue(channel,out var id)?id:throw new KeyNotFoundException("Camera not found.");
	/// <summary>
	/// Returns 0 for an unknown ID. Order relies on 0 meaning absent, because valid channels are
	/// positive.
	/// </summary>
	public int Channel(Guid id)=>_byId.GetValueOrDefault(id);
	public IReadOnlyDictionary<int,Guid>Positions=>_byChannel;
	public static CameraIdentityMap Read(string path)=>new(ReadRows(path));
	public static JsonObject[]ReadRows(string path)
	{
		// A missing file counts as an empty configuration, so Initialize returns an empty map
		// without writing.
		if(!File.Exists(path))return Array.Empty<JsonObject>();
		if(JsonNode.Parse(File.ReadAllText(path))is not JsonArray rows||rows.Any(n=>n is not JsonObject))throw new InvalidDataException("Camera configuration must be an array of rows.");
		return rows.OfType<JsonObject>().ToArray();
	}
	public static bool AssignMissingIds(IEnumerable<JsonObject>rows)
	{
		var array=rows.ToArray();var ids=new HashSet<Guid>();var channels=new HashSet<int>();
		foreach(var row in array)
		{
			// All rows are checked before any is changed, so invalid input leaves every row
			// untouched.
			if(row["channel"]?.GetValue<int>()is not > 0||!channels.Add(row["channel"]!.GetValue<int>()))throw new InvalidDataException("Camera positions must be positive and unique.");
			// A field that is present must always be a valid identity.
			// Only missing fields are repaired below.
			if(row.ContainsKey("cameraId")&&(!Guid.TryParse(row["cameraId"]?.GetValue<string>(),out var id)||id==Guid.Empty||!ids.Add(id)))throw new InvalidDataException("Camera IDs must be non-empty, valid and unique.");
		}
		// Example: rows at channel 1 with an ID and channel 2 without one; only the second gets a
		// new GUID, and the method returns true.
		var changed=false;foreach(var row in array)if(!row.ContainsKey("cameraId")){row["cameraId"]=Guid.NewGuid().ToString("D");changed=true;}
		return changed;
	}
	public static JsonObject[]Order(IEnumerable<JsonObject>rows,IReadOnlyList<CameraPosition>positions,int capacity)
	{
		var items=rows.ToArray();var map=new CameraIdentityMap(items);
		// Positions must be a one-to-one match with the rows. Example: rows A@1 and B@2, positions
		// A→2 and B→1, capacity 2; the result is the B row at channel 1, then the A row at channel
		// 2.
		if(positions.Count!=items.Length||positions.Any(p=>p==null||p.Channel<1||p.Channel>capacity||p.CameraId==Guid.Empty)||
			positions.Select(p=>p.Channel).Distinct().Count()!=positions.Count||positions.Select(p=>p.CameraId).Distinct().Count()!=positions.Count||
			positions.Any(p=>map.Channel(p.CameraId)==0))
			throw new ArgumentException("Every camera must occur exactly once at a unique licensed position.");
		var targets=positions.ToDictionary(p=>p.CameraId,p=>p.Channel);
		return items.Select(row=>{var o=row.DeepClone().AsObject();o["channel"]=targets[Guid.Parse(o["cameraId"]!.GetValue<string>())];return o;}).OrderBy(row=>row["channel"]!.GetValue<int>()).ToArray();
	}
}
/// <summary>
/// Gates are never removed. Paths compare case-insensitively on Windows, and locking only orders
/// callers within this process.
/// </summary>
public static class CameraConfigurationLock{private static readonly ConcurrentDictionary<string,object>Gates=new(OperatingSystem.IsWindows()?StringComparer.OrdinalIgnoreCase:StringComparer.Ordinal);public static object For(string path)=>Gates.GetOrAdd(Path.GetFullPath(path),_=>new object());}
