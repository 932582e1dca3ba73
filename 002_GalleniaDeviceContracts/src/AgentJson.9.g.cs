namespace Gallenia.Device.Contracts
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "10.0.15.3008")]
    [global::System.Text.Json.Serialization.JsonSourceGenerationOptionsAttribute(PropertyNamingPolicy = global::System.Text.Json.Serialization.JsonKnownNamingPolicy.CamelCase)]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.List<global::Gallenia.Device.Contracts.DiskInfo>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.PrepareDisksRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.DiskIdentity))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.DiskJobStatus))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkDiskRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkDiskTestResult))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkDiskInfo))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.List<global::Gallenia.Device.Contracts.NetworkDiskInfo>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.List<global::Gallenia.Device.Contracts.NetworkInterfaceInfo>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraTestResult))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraScanRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.ScanPreviewRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.SupportLogsResponse))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.GraphicsReport))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraScanStatus))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.LicenseSummary))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.SystemInfo))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.SystemTimeStatus))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.SystemUpdateStatus))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.SystemTimeRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CompleteSetupRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.LoginRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.PowerRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.FactoryResetRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.LoginResponse))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.LogoutResponse))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.List<global::Gallenia.Device.Contracts.UserInfo>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.UserInfo[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.UserFeatures))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CreateUserRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.UpdateUserRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.ChangePasswordRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.RecoveryChallengeResponse))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.RecoveryResetRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.OnlineRecoveryRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.OnlineRecoveryCloudRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.OnlineRecoveryCloudResponse))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.OnlineRecoveryResponse))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.ApiMessage))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.List<global::Gallenia.Device.Contracts.CameraInfo>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraInfo[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AddCameraRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NvrDiscoverRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NvrDiscoverResponse))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NvrImportRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.UpdateCameraRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.BulkCameraRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraIpRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.StorageSummary))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.RecordingPolicy))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.DateOnly[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.List<global::Gallenia.Device.Contracts.PlaybackSegment>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.PlaybackSegment[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CloudConnectionSettings))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CloudSpeedRecommendation))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CloudRecordingSegment[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CloudQueueStatus))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CloudSpoolEntry))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CloudStatus))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CloudNotice[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CloudOwner))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CloudAccountLoginRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CloudPlan))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CloudCameraUsage[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.ExportRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.UsbEvent[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.ExportJob))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.ExportDestination))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.UsbPartition))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.ExportJob[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.UsbPartition[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.MelbeliaSettings))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraRecordingStats[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraDeviceInfo))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CatalogBrand[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CatalogModel[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraOrientation))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraStreamInfo))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraStreamInfo[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraStreamsResponse))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraStreamsRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraPtzInfo))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraPtzMove))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraPtzPreset))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.List<global::Gallenia.Device.Contracts.CameraPtzPreset>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraPtzPresetRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraAudioInfo))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.List<global::Gallenia.Device.Contracts.CameraRecordingStats>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AnalyticsStatus))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AnalyticsFrameEvidence))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AnalyticsEventDetail))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AnalyticsEventPlayback))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AnalyticsFaceSample))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AnalyticsPerson))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AnalyticsPerson[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AnalyticsPersonRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AnalyticsEnrollRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AttendanceRow))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AttendanceRow[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AnalyticsChannelsRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AnalyticsEvent[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.List<global::Gallenia.Device.Contracts.AnalyticsEvent>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CloudPairingResponse))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AlertSettings))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AlertHistory[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AlarmSettings))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AlarmArmState))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AlarmLiveFeed))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AlarmArmRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.AlarmDetectionPlan))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.MotionSettings))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NativeMotionStatus))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.MotionCamera))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.MotionEvent))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.MotionEvent[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.MotionInterval[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.MelbeliaBot))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.MelbeliaSubscriber[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkAdapterSettings))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkAdapterDetails))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkAdapterDetails[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkHostnameRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkConfirmRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkExposureSettings))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkPendingChange))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.DiscoveryStatus))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.DiscoveryHealth))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.UpnpMappingStatus))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.UpnpMappingStatus[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.UpnpStatus))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkSettingsResponse))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkWifiStatus))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkWifiNetwork[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkWifiScanResponse))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkWifiConnectRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkRolesRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkRoute[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkRoutesRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkPlan))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkWifiProfile))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.NetworkChange))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraStorageAssignment))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.Dictionary<global::System.Guid, global::Gallenia.Device.Contracts.CameraStorageAssignment>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.RecordingDisk[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.StorageIncident[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.StorageIncidentPage))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraStorageStatus))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.LostStorageRange[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.StorageLedger))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraOrderRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.StartupSettings))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.LanguageSetting))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(bool?))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.PortSettings))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.DevicePorts))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.PortChange))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.PortsResponse))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraGroup[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraGroupRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraGroupAssignment))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.GpuInfo))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.UiRenderReport))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.DeviceResources))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.SystemUsageSample))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.DeviceInfoSnapshot))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.SavedLiveView))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.SavedLiveView[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.ConnectedPhonesResponse))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.PhonePairing))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.PhoneLog[]))]
    public sealed partial class AgentJson : global::System.Text.Json.Serialization.JsonSerializerContext
    {
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.StorageMove> _StorageMove;

        private static readonly global::System.Text.Json.JsonEncodedText PropName_moves = global::System.Text.Json.JsonEncodedText.Encode(@"moves");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_disks = global::System.Text.Json.JsonEncodedText.Encode(@"disks");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_incidents = global::System.Text.Json.JsonEncodedText.Encode(@"incidents");
        private static readonly global::System.Text.Json.JsonEncodedText PropName_ranges = global::System.Text.Json.JsonEncodedText.Encode(@"ranges");

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.RecordingDisk> RecordingDisk
        {
            get;
        }

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.StorageIncident> StorageIncident
        {
            get;
        }

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.StorageLedger> StorageLedger
        {
            get;
        }

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.StorageRange> StorageRange
        {
            get;
        }

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.DateTimeOffset> DateTimeOffset
        {
            get;
        }

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Guid> Guid
        {
            get;
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.StorageLedger> Create_StorageLedger(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.StorageLedger>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.StorageLedger> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.StorageLedger>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Gallenia.Device.Contracts.StorageLedger((global::Gallenia.Device.Contracts.RecordingDisk[])args[0], (global::Gallenia.Device.Contracts.StorageIncident[])args[1], (global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.StorageRange[]>)args[2], (global::Gallenia.Device.Contracts.StorageMove[])args[3]),
                    PropertyMetadataInitializer = _ => StorageLedgerPropInit(options),
                    ConstructorParameterMetadataInitializer = StorageLedgerCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.StorageLedger).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, new global::System.Type[] { typeof(global::Gallenia.Device.Contracts.RecordingDisk[]), typeof(global::Gallenia.Device.Contracts.StorageIncident[]), typeof(global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.StorageRange[]>), typeof(global::Gallenia.Device.Contracts.StorageMove[]) }, null),
                    SerializeHandler = StorageLedgerSerializeHandler,
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gallenia.Device.Contracts.StorageLedger>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] StorageLedgerPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[4];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Gallenia.Device.Contracts.RecordingDisk[]>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.StorageLedger),
                Converter = null,
                Getter = static obj => ((global::Gallenia.Device.Contracts.StorageLedger)obj).Disks,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Disks",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.StorageLedger).GetProperty("Disks", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::Gallenia.Device.Contracts.RecordingDisk[]), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Gallenia.Device.Contracts.RecordingDisk[]>(options, info0);
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Gallenia.Device.Contracts.StorageIncident[]>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.StorageLedger),
                Converter = null,
                Getter = static obj => ((global::Gallenia.Device.Contracts.StorageLedger)obj).Incidents,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Incidents",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.StorageLedger).GetProperty("Incidents", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::Gallenia.Device.Contracts.StorageIncident[]), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Gallenia.Device.Contracts.StorageIncident[]>(options, info1);
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.StorageRange[]>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.StorageLedger),
                Converter = null,
                Getter = static obj => ((global::Gallenia.Device.Contracts.StorageLedger)obj).Ranges,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Ranges",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.StorageLedger).GetProperty("Ranges", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.StorageRange[]>), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.StorageRange[]>>(options, info2);
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;

            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Gallenia.Device.Contracts.StorageMove[]>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.StorageLedger),
                Converter = null,
                Getter = static obj => ((global::Gallenia.Device.Contracts.StorageLedger)obj).Moves,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Moves",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.StorageLedger).GetProperty("Moves", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::Gallenia.Device.Contracts.StorageMove[]), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Gallenia.Device.Contracts.StorageMove[]>(options, info3);
            properties[3].IsGetNullable = false;
            properties[3].IsSetNullable = false;

            return properties;
        }
        private void StorageLedgerSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gallenia.Device.Contracts.StorageLedger value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WritePropertyName(PropName_disks);
            RecordingDiskArraySerializeHandler(writer, value.Disks);
            writer.WritePropertyName(PropName_incidents);
            StorageIncidentArraySerializeHandler(writer, value.Incidents);
            writer.WritePropertyName(PropName_ranges);
            DictionaryStringStorageRangeArraySerializeHandler(writer, value.Ranges);
            writer.WritePropertyName(PropName_moves);
            StorageMoveArraySerializeHandler(writer, value.Moves);
            writer.WriteEndObject();
        }
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] StorageLedgerCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Disks",
                ParameterType = typeof(global::Gallenia.Device.Contracts.RecordingDisk[]),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Incidents",
                ParameterType = typeof(global::Gallenia.Device.Contracts.StorageIncident[]),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Ranges",
                ParameterType = typeof(global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.StorageRange[]>),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Moves",
                ParameterType = typeof(global::Gallenia.Device.Contracts.StorageMove[]),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            }
        };
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.StorageMove> StorageMove
        {
            get => _StorageMove ?? (_StorageMove = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.StorageMove>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.StorageMove)));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.StorageMove> Create_StorageMove(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.StorageMove>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.StorageMove> jsonTypeInfo))
            {
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.StorageMove>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Gallenia.Device.Contracts.StorageMove((global::System.Guid)args[0], (string)args[1], (string)args[2], (global::System.DateTimeOffset)args[3], (global::System.DateTimeOffset?)args[4]) { ToDisk = (global::Gallenia.Device.Contracts.RecordingDisk)args[5], EndedAt = (global::System.DateTimeOffset?)args[6] },
                    PropertyMetadataInitializer = _ => StorageMovePropInit(options),
                    ConstructorParameterMetadataInitializer = StorageMoveCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.StorageMove).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, new global::System.Type[] { typeof(global::System.Guid), typeof(string), typeof(string), typeof(global::System.DateTimeOffset), typeof(global::System.DateTimeOffset?) }, null),
                    SerializeHandler = StorageMoveSerializeHandler,
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gallenia.Device.Contracts.StorageMove>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
