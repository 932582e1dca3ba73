/*
 * Maps the device agent contract types named in the attributes to and from JSON with camelCase
 * member names, so callers can hand a typed metadata object to JsonSerializer. For CameraAudioInfo
 * the public property asks Options for metadata once and caches the cast result.
 * Create_CameraAudioInfo then builds object metadata from the property array and the constructor
 * parameter table. Reads construct the record through its three-argument constructor, while writes
 * can go straight through the serialize handler. CameraDeviceInfo follows the same shape with a
 * five-string constructor, and the BulkCameraRequest parameter table describes a four-argument
 * constructor whose last two arguments default to null.
 */
namespace Gallenia.Device.Contracts;

/// <summary>Source-generated JSON context for agent contracts.</summary>
[System.Text.Json.Serialization.JsonSourceGenerationOptions(PropertyNamingPolicy = System.Text.Json.Serialization.JsonKnownNamingPolicy.CamelCase)]
[System.Text.Json.Serialization.JsonSerializable(typeof(List<DiskInfo>))]
[System.Text.Json.Serialization.JsonSerializable(typeof(PrepareDisksRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(DiskIdentity))]
[System.Text.Json.Serialization.JsonSerializable(typeof(DiskJobStatus))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkDiskRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkDiskTestResult))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkDiskInfo))]
[System.Text.Json.Serialization.JsonSerializable(typeof(List<NetworkDiskInfo>))]
[System.Text.Json.Serialization.JsonSerializable(typeof(List<NetworkInterfaceInfo>))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraTestResult))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraScanRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ScanPreviewRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(SupportLogsResponse))]
[System.Text.Json.Serialization.JsonSerializable(typeof(GraphicsReport))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraScanStatus))]
[System.Text.Json.Serialization.JsonSerializable(typeof(LicenseSummary))]
[System.Text.Json.Serialization.JsonSerializable(typeof(SystemInfo))]
[System.Text.Json.Serialization.JsonSerializable(typeof(SystemTimeStatus))]
[System.Text.Json.Serialization.JsonSerializable(typeof(SystemUpdateStatus))]
[System.Text.Json.Serialization.JsonSerializable(typeof(SystemTimeRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CompleteSetupRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(LoginRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(PowerRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(FactoryResetRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(LoginResponse))]
[System.Text.Json.Serialization.JsonSerializable(typeof(LogoutResponse))]
[System.Text.Json.Serialization.JsonSerializable(typeof(List<UserInfo>))]
[System.Text.Json.Serialization.JsonSerializable(typeof(UserInfo[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(UserFeatures))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CreateUserRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(UpdateUserRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ChangePasswordRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(RecoveryChallengeResponse))]
[System.Text.Json.Serialization.JsonSerializable(typeof(RecoveryResetRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(OnlineRecoveryRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(OnlineRecoveryCloudRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(OnlineRecoveryCloudResponse))]
[System.Text.Json.Serialization.JsonSerializable(typeof(OnlineRecoveryResponse))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ApiMessage))]
[System.Text.Json.Serialization.JsonSerializable(typeof(List<CameraInfo>))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraInfo[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AddCameraRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NvrDiscoverRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NvrDiscoverResponse))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NvrImportRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(UpdateCameraRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(BulkCameraRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraIpRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(StorageSummary))]
[System.Text.Json.Serialization.JsonSerializable(typeof(RecordingPolicy))]
[System.Text.Json.Serialization.JsonSerializable(typeof(DateOnly[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(List<PlaybackSegment>))]
[System.Text.Json.Serialization.JsonSerializable(typeof(PlaybackSegment[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CloudConnectionSettings))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CloudSpeedRecommendation))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CloudRecordingSegment[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CloudQueueStatus))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CloudSpoolEntry))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CloudStatus))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CloudNotice[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CloudOwner))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CloudAccountLoginRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CloudPlan))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CloudCameraUsage[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ExportRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(UsbEvent[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ExportJob))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ExportDestination))]
[System.Text.Json.Serialization.JsonSerializable(typeof(UsbPartition))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ExportJob[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(UsbPartition[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(MelbeliaSettings))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraRecordingStats[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraDeviceInfo))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CatalogBrand[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CatalogModel[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraOrientation))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraStreamInfo))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraStreamInfo[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraStreamsResponse))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraStreamsRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraPtzInfo))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraPtzMove))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraPtzPreset))]
[System.Text.Json.Serialization.JsonSerializable(typeof(List<CameraPtzPreset>))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraPtzPresetRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraAudioInfo))]
[System.Text.Json.Serialization.JsonSerializable(typeof(List<CameraRecordingStats>))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AnalyticsStatus))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AnalyticsFrameEvidence))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AnalyticsEventDetail))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AnalyticsEventPlayback))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AnalyticsFaceSample))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AnalyticsPerson))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AnalyticsPerson[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AnalyticsPersonRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AnalyticsEnrollRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AttendanceRow))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AttendanceRow[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AnalyticsChannelsRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AnalyticsEvent[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(List<AnalyticsEvent>))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CloudPairingResponse))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AlertSettings))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AlertHistory[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AlarmSettings))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AlarmArmState))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AlarmLiveFeed))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AlarmArmRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(AlarmDetectionPlan))]
[System.Text.Json.Serialization.JsonSerializable(typeof(MotionSettings))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NativeMotionStatus))]
[System.Text.Json.Serialization.JsonSerializable(typeof(MotionCamera))]
[System.Text.Json.Serialization.JsonSerializable(typeof(MotionEvent))]
[System.Text.Json.Serialization.JsonSerializable(typeof(MotionEvent[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(MotionInterval[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(MelbeliaBot))]
[System.Text.Json.Serialization.JsonSerializable(typeof(MelbeliaSubscriber[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkAdapterSettings))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkAdapterDetails))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkAdapterDetails[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkHostnameRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkConfirmRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkExposureSettings))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkPendingChange))]
[System.Text.Json.Serialization.JsonSerializable(typeof(DiscoveryStatus))]
[System.Text.Json.Serialization.JsonSerializable(typeof(DiscoveryHealth))]
[System.Text.Json.Serialization.JsonSerializable(typeof(UpnpMappingStatus))]
[System.Text.Json.Serialization.JsonSerializable(typeof(UpnpMappingStatus[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(UpnpStatus))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkSettingsResponse))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkWifiStatus))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkWifiNetwork[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkWifiScanResponse))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkWifiConnectRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkRolesRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkRoute[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkRoutesRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkPlan))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkWifiProfile))]
[System.Text.Json.Serialization.JsonSerializable(typeof(NetworkChange))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraStorageAssignment))]
[System.Text.Json.Serialization.JsonSerializable(typeof(Dictionary<Guid, CameraStorageAssignment>))]
[System.Text.Json.Serialization.JsonSerializable(typeof(RecordingDisk[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(StorageIncident[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(StorageIncidentPage))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraStorageStatus))]
[System.Text.Json.Serialization.JsonSerializable(typeof(LostStorageRange[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(StorageLedger))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraOrderRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(StartupSettings))]
[System.Text.Json.Serialization.JsonSerializable(typeof(LanguageSetting))]
[System.Text.Json.Serialization.JsonSerializable(typeof(bool?))]
[System.Text.Json.Serialization.JsonSerializable(typeof(PortSettings))]
[System.Text.Json.Serialization.JsonSerializable(typeof(DevicePorts))]
[System.Text.Json.Serialization.JsonSerializable(typeof(PortChange))]
[System.Text.Json.Serialization.JsonSerializable(typeof(PortsResponse))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraGroup[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraGroupRequest))]
[System.Text.Json.Serialization.JsonSerializable(typeof(CameraGroupAssignment))]
[System.Text.Json.Serialization.JsonSerializable(typeof(GpuInfo))]
[System.Text.Json.Serialization.JsonSerializable(typeof(UiRenderReport))]
[System.Text.Json.Serialization.JsonSerializable(typeof(DeviceResources))]
[System.Text.Json.Serialization.JsonSerializable(typeof(SystemUsageSample))]
[System.Text.Json.Serialization.JsonSerializable(typeof(DeviceInfoSnapshot))]
[System.Text.Json.Serialization.JsonSerializable(typeof(SavedLiveView))]
[System.Text.Json.Serialization.JsonSerializable(typeof(SavedLiveView[]))]
[System.Text.Json.Serialization.JsonSerializable(typeof(ConnectedPhonesResponse))]
[System.Text.Json.Serialization.JsonSerializable(typeof(PhonePairing))]
[System.Text.Json.Serialization.JsonSerializable(typeof(PhoneLog[]))]
public sealed partial class AgentJson : System.Text.Json.Serialization.JsonSerializerContext
{
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type.
    /// </summary>
    public System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.CameraAudioInfo> CameraAudioInfo => _CameraAudioInfo ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.CameraAudioInfo>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.CameraAudioInfo));

    // Builds the JsonTypeInfo for CameraAudioInfo against the options passed in. The
    // PropertyMetadataInitializer lambda captures that same options instance, so property metadata
    // is created for the options this type info belongs to and not for some other set.
    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.CameraAudioInfo> Create_CameraAudioInfo(System.Text.Json.JsonSerializerOptions options)
    {
        // When the options supply a converter for CameraAudioInfo at run time, the helper reports
        // true with that info and the whole object description below is skipped. A converter
        // registered on the options therefore takes over from this contract.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.CameraAudioInfo>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.CameraAudioInfo> jsonTypeInfo))
        {
            // Bundles how to construct, describe and write the record; nothing is created until
            // CreateObjectInfo receives it.
            var objectInfo = new System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.CameraAudioInfo>
            {
                // A null ObjectCreator leaves no parameterless path, so reading must collect
                // values and call the three-argument constructor. Arguments arrive in Position
                // order from CameraAudioInfoCtorParamInit: args[0] is HasAudio, args[1] is Codec
                // and args[2] is Main. The bool casts unbox, so this lambda and the parameter
                // table must stay in step; putting Codec at position 0 would cast a string to bool
                // and throw. The reflection lookup below expects exactly (bool, string, bool).
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::Gallenia.Device.Contracts.CameraAudioInfo((bool)args[0]!, (string?)args[1], (bool)args[2]!),
                PropertyMetadataInitializer = _ => CameraAudioInfoPropInit(options),
                ConstructorParameterMetadataInitializer = CameraAudioInfoCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CameraAudioInfo).GetConstructor(
                              System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                              binder: null,
                              [typeof(bool), typeof(string), typeof(bool)],
                              modifiers: null),
                SerializeHandler = CameraAudioInfoSerializeHandler
            };

            // Combines the options with the description into typed metadata; the property and
            // parameter arrays come through the initializer delegates rather than being built on
            // this line.
            jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gallenia.Device.Contracts.CameraAudioInfo>(options, objectInfo);
            // Null sets no per-type number handling, so whatever the options say about numbers
            // applies unchanged.
            jsonTypeInfo.NumberHandling = null;
        }

        // Tags the metadata with this context as its resolver. This runs on both branches, so info
        // obtained from a runtime converter is tagged as well.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    // Returns property metadata in the order HasAudio, Codec, Main. The property names match the
    // constructor parameter names, which lets the serializer pair each property with its
    // constructor slot by name when reading.
    private static System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] CameraAudioInfoPropInit(System.Text.Json.JsonSerializerOptions options)
    {
        // Size 3 equals the number of serialized members. A new record property needs another slot
        // here and a matching entry in the constructor table and in the write handler.
        var properties = new System.Text.Json.Serialization.Metadata.JsonPropertyInfo[3];

        // HasAudio is read through its getter. The setter throws because the property is
        // init-only, so an incoming value reaches it only as the first constructor argument.
        // JsonPropertyName is null, so the context's camelCase policy supplies the JSON name
        // hasAudio.
        var info0 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Gallenia.Device.Contracts.CameraAudioInfo),
            Converter = null,
            Getter = static obj => ((global::Gallenia.Device.Contracts.CameraAudioInfo)obj).HasAudio,
            Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "HasAudio",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CameraAudioInfo).GetProperty("HasAudio", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, binder: null, typeof(bool), Array.Empty<System.Type>(), modifiers: null)
        };

        // Turns the description into a JsonPropertyInfo bound to the options, so options-level
        // converters and policies apply to this bool.
        properties[0] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info0);

        // Codec is a nullable string: on write a null value becomes JSON null, and on read it
        // feeds the second constructor argument.
        var info1 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string?>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Gallenia.Device.Contracts.CameraAudioInfo),
            Converter = null,
            Getter = static obj => ((global::Gallenia.Device.Contracts.CameraAudioInfo)obj).Codec,
            Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Codec",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CameraAudioInfo).GetProperty("Codec", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, binder: null, typeof(string), Array.Empty<System.Type>(), modifiers: null)
        };

        // Slot 1 matches Codec's place between hasAudio and main in the write handler.
        properties[1] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string?>(options, info1);

        // Main follows the same pattern as the other two: readable through its getter and set only
        // through the constructor, where it is the third argument.
        var info2 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Gallenia.Device.Contracts.CameraAudioInfo),
            Converter = null,
            Getter = static obj => ((global::Gallenia.Device.Contracts.CameraAudioInfo)obj).Main,
            Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Main",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CameraAudioInfo).GetProperty("Main", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, binder: null, typeof(bool), Array.Empty<System.Type>(), modifiers: null)
        };

        // Filling the last slot completes the array; an unfilled slot would leave a null entry in
        // the returned metadata.
        properties[2] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info2);

        return properties;
    }

    // Writes a CameraAudioInfo directly to the writer without walking the property array, for
    // example {"hasAudio":true,"codec":null,"main":false}. The member order and names here must
    // agree with the property metadata, or the two write paths would produce different JSON.
    private void CameraAudioInfoSerializeHandler(System.Text.Json.Utf8JsonWriter writer, global::Gallenia.Device.Contracts.CameraAudioInfo? value)
    {
        // A null instance is written as the JSON literal null rather than as an empty object.
        if (value is null)
        {
            writer.WriteNullValue();
            // Returning before WriteStartObject keeps the writer from holding an object that is
            // opened and never closed.
            return;
        }

        // Members are always written in the fixed order hasAudio, codec, main, whatever order they
        // had in the incoming JSON.
        writer.WriteStartObject();
        writer.WriteBoolean(PropName_hasAudio, value.HasAudio);
        // Utf8JsonWriter writes JSON null for a null string, so a record without a codec keeps the
        // key with a null value instead of dropping it or writing an empty string.
        writer.WriteString(PropName_codec, value.Codec);
        // Main is written even when false, because no ignore condition is set for it.
        writer.WriteBoolean(PropName_main, value.Main);
        // Closes the object opened above, so every non-null value produces exactly one complete
        // JSON object.
        writer.WriteEndObject();
    }
    // Constructor parameter table whose Position values index the args array used above. HasAudio
    // and Codec declare no default, while Main defaults to false. Reading
    // {"hasAudio":true,"codec":"aac"} fills args as [true, "aac", false] and calls new
    // CameraAudioInfo(true, "aac", false).
    private static System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] CameraAudioInfoCtorParamInit() => new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
    {
        new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            // The name is matched against incoming JSON property names to fill this slot.
            // IsNullable false marks a bool that can't hold null, unlike Codec.
            Name = "HasAudio",
            ParameterType = typeof(bool),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "Codec",
            ParameterType = typeof(string),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = true
        },
        new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "Main",
            ParameterType = typeof(bool),
            Position = 2,
            HasDefaultValue = true,
            DefaultValue = false,
            IsNullable = false
        }
    };

    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type.
    /// </summary>
    public System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.CameraDeviceInfo> CameraDeviceInfo => _CameraDeviceInfo ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.CameraDeviceInfo>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.CameraDeviceInfo));

    // Builds metadata for CameraDeviceInfo in the same way as for CameraAudioInfo. Property
    // metadata comes from CameraDeviceInfoPropInit with the captured options, and the constructor
    // takes five string arguments.
    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.CameraDeviceInfo> Create_CameraDeviceInfo(System.Text.Json.JsonSerializerOptions options)
    {
        // Here too, a converter supplied by the options at run time takes the place of the object
        // description.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.CameraDeviceInfo>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.CameraDeviceInfo> jsonTypeInfo))
        {
            // Like the audio description, this one has no parameterless creator, so every instance
            // is built through the constructor.
            var objectInfo = new System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.CameraDeviceInfo>
            {
                // All five arguments are cast to string?, so a JSON null in any of the five slots
                // reaches the constructor as null. The reflection lookup below must keep listing
                // five string types to find the same constructor.
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::Gallenia.Device.Contracts.CameraDeviceInfo((string?)args[0], (string?)args[1], (string?)args[2], (string?)args[3], (string?)args[4]),
                PropertyMetadataInitializer = _ => CameraDeviceInfoPropInit(options),
                ConstructorParameterMetadataInitializer = CameraDeviceInfoCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CameraDeviceInfo).GetConstructor(
                              System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                              binder: null,
                              [typeof(string), typeof(string), typeof(string), typeof(string), typeof(string)],
                              modifiers: null),
                SerializeHandler = CameraDeviceInfoSerializeHandler
            };

            // Merges options and description into typed metadata; the property and parameter
            // arrays are supplied later through the initializers.
            jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gallenia.Device.Contracts.CameraDeviceInfo>(options, objectInfo);
            // No per-type number handling is set, which suits a record made only of strings.
            jsonTypeInfo.NumberHandling = null;
        }

        // Tags this context as the resolver on both branches, including info that came from a
        // runtime converter.
        jsonTypeInfo.OriginatingResolver = this;
        // The caller receives either the converter-backed info or the constructed object info,
        // tagged the same way in both cases.
        return jsonTypeInfo;
    }

    // Parameter table for the four-argument BulkCameraRequest constructor. Channels and Action
    // declare no default, while Username and Password default to null. So
    // {"channels":[1,2],"action":"..."} is built with Channels [1,2] and null Username and
    // Password.
    private static System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] BulkCameraRequestCtorParamInit() => new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
    {
        new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            // Channels is typed as IReadOnlyList<int> and declared non-nullable, unlike Username
            // and Password, which are nullable and default to null.
            Name = "Channels",
            ParameterType = typeof(System.Collections.Generic.IReadOnlyList<int>),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "Action",
            ParameterType = typeof(string),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "Username",
            ParameterType = typeof(string),
            Position = 2,
            HasDefaultValue = true,
            DefaultValue = null,
            IsNullable = true
        },
        new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "Password",
            ParameterType = typeof(string),
            Position = 3,
            HasDefaultValue = true,
            DefaultValue = null,
            IsNullable = true
        }
    };
}
