/*
 * Gives System.Text.Json fixed type metadata and write handlers for the device contract types, so
 * they can be serialized and deserialized through this context. The attribute list names every
 * type the context resolves, and one camel-case naming policy applies to all of them. For
 * CreateUserRequest, Create_CreateUserRequest builds the type info from three parts: the
 * five-argument constructor creator, the property metadata from CreateUserRequestPropInit, and the
 * parameter metadata from CreateUserRequestCtorParamInit. CreateUserRequestSerializeHandler then
 * writes instances directly. The DeviceInfoSnapshot property resolves its type info once through
 * Options and caches it.
 */
using System;
using System.Collections.Generic;

namespace Gallenia.Device.Contracts;

// Each attribute adds one root type, and arrays and lists of a type need their own entries. A type
// missing from this list cannot be resolved by this context. The camel-case policy at the end
// applies to every listed type that does not set its own name.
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
[System.Text.Json.Serialization.JsonSourceGenerationOptions(PropertyNamingPolicy = System.Text.Json.Serialization.JsonKnownNamingPolicy.CamelCase)]
public sealed partial class AgentJson : System.Text.Json.Serialization.JsonSerializerContext, System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
{
    // Builds the metadata the serializer uses for CreateUserRequest. If
    // TryGetTypeInfoForRuntimeCustomConverter returns true, the info it supplies is used as-is and
    // none of the object metadata below is built. In both cases the result is marked as coming
    // from this context before it is returned.
    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.CreateUserRequest> Create_CreateUserRequest(System.Text.Json.JsonSerializerOptions options)
    {
        // Only the false result leads to the object build. Judging by the helper's name, a true
        // result comes from a converter registered in the options at runtime, which then takes
        // priority over the metadata written here.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.CreateUserRequest>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.CreateUserRequest> jsonTypeInfo))
        {
            // Deserialization of this type depends on the constructor rather than on setters.
            // Every property setter declared in CreateUserRequestPropInit throws, so only the
            // constructor can produce an instance.
            System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.CreateUserRequest> objectInfo = new System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.CreateUserRequest>()
            {
                // A null ObjectCreator means no parameterless construction is offered. The
                // parameterized creator casts args[0] to args[4] in the same order as the Position
                // values in CreateUserRequestCtorParamInit and the type array in
                // ConstructorAttributeProviderFactory. Reordering any one of these three without
                // the others would pass values to the wrong parameters or fail the casts.
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args =>new CreateUserRequest((string)args[0], (string)args[1], (string)args[2], (System.Collections.Generic.IReadOnlyList<System.Int32>)args[3], (UserFeatures)args[4]),
                PropertyMetadataInitializer = _ => CreateUserRequestPropInit(options),
                ConstructorParameterMetadataInitializer = CreateUserRequestCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CreateUserRequest).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new global::System.Type[] {typeof(string), typeof(string), typeof(string), typeof(System.Collections.Generic.IReadOnlyList<int>), typeof(UserFeatures)}, null),
                SerializeHandler = CreateUserRequestSerializeHandler
            };
            // The handler set in SerializeHandler lets the writer skip per-property metadata when
            // the options allow the fast path. The property and parameter initializers are passed
            // as delegates, so the library invokes them when it needs that metadata.
            jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
            // A null type-level number handling leaves the choice to the number handling set in
            // the options.
            jsonTypeInfo.NumberHandling = null;
        }
        // Records this context as the resolver that produced the info, including info taken from
        // the runtime converter path.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    // Builds one JsonPropertyInfo for each of the five CreateUserRequest properties. The array
    // size must equal the number of entries filled, and index order matches the declared property
    // order. Each getter reads the property directly from the instance. Each setter throws because
    // the properties are init-only, so values reach the object only through the constructor.
    private static System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] CreateUserRequestPropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        // The size 5 matches the five infos created below. Adding a property to the record without
        // adding an entry here leaves it out of serialization.
        System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] properties = new System.Text.Json.Serialization.Metadata.JsonPropertyInfo[5];
        // Username is a non-nullable string. Converter is null, so the string converter is taken
        // from the options. PropertyName holds the CLR name, and the camel-case policy derives the
        // JSON name from it because JsonPropertyName is null.
        var info0 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Gallenia.Device.Contracts.CreateUserRequest),
            Converter = null,
            Getter = static obj => ((global::Gallenia.Device.Contracts.CreateUserRequest)obj).Username,
            // Init property Username is not supported by source generation mode.
            Setter = (obj, value) => { throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."); },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "Username",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CreateUserRequest).GetProperty("Username", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
        };
        // CreatePropertyInfo binds these values to the options, which also applies the naming
        // policy.
        properties[0] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
        // These nullability flags only have an effect when the options ask the library to respect
        // nullable annotations. In that mode, writing a null Username or reading a JSON null into
        // it throws, and otherwise they are ignored.
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;

        // Password follows the same pattern as Username: a non-nullable string with a throwing
        // init-only setter.
        var info1 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Gallenia.Device.Contracts.CreateUserRequest),
            Converter = null,
            Getter = static obj => ((global::Gallenia.Device.Contracts.CreateUserRequest)obj).Password,
            // Init property Password is not supported by source generation mode.
            Setter = (obj, value) => { throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."); },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "Password",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CreateUserRequest).GetProperty("Password", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
        };
        // Stored at index 1, which matches Password's position in the declared property order.
        properties[1] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info1);
        // As with Username, these flags only enforce non-null when the options respect nullable
        // annotations.
        properties[1].IsGetNullable = false;
        properties[1].IsSetNullable = false;

        // Role is also a non-nullable string and is configured like the two properties before it.
        var info2 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Gallenia.Device.Contracts.CreateUserRequest),
            Converter = null,
            Getter = static obj => ((global::Gallenia.Device.Contracts.CreateUserRequest)obj).Role,
            // Init property Role is not supported by source generation mode.
            Setter = (obj, value) => { throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."); },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "Role",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CreateUserRequest).GetProperty("Role", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
        };
        // Stored at index 2.
        properties[2] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info2);
        // These flags reject null for Role only when nullable annotations are respected.
        properties[2].IsGetNullable = false;
        properties[2].IsSetNullable = false;

        // Channels is typed as a nullable IReadOnlyList of Int32. The library resolves its
        // converter from the options, since Converter is null.
        var info3 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<System.Collections.Generic.IReadOnlyList<System.Int32>?>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Gallenia.Device.Contracts.CreateUserRequest),
            Converter = null,
            Getter = static obj => ((global::Gallenia.Device.Contracts.CreateUserRequest)obj).Channels,
            // Init property Channels is not supported by source generation mode.
            Setter = (obj, value) => { throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."); },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "Channels",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CreateUserRequest).GetProperty("Channels", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(System.Collections.Generic.IReadOnlyList<System.Int32>), global::System.Array.Empty<global::System.Type>(), null)
        };
        // No IsGetNullable or IsSetNullable is set here, so Channels keeps the library defaults
        // and null is accepted in both directions.
        properties[3] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<System.Collections.Generic.IReadOnlyList<System.Int32>?>(options, info3);

        // Features is a nullable UserFeatures object, configured the same way as Channels.
        var info4 = new System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Gallenia.Device.Contracts.UserFeatures?>
        {
            // The getter, setter and reflection lookup mirror the other four entries, with the
            // property type UserFeatures.
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Gallenia.Device.Contracts.CreateUserRequest),
            Converter = null,
            Getter = static obj => ((global::Gallenia.Device.Contracts.CreateUserRequest)obj).Features,
            // Init property Features is not supported by source generation mode.
            Setter = (obj, value) => { throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."); },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "Features",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CreateUserRequest).GetProperty("Features", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(global::Gallenia.Device.Contracts.UserFeatures), global::System.Array.Empty<global::System.Type>(), null)
        };
        // As with Channels, the nullability flags are not set, so a null Features is allowed.
        properties[4] = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Gallenia.Device.Contracts.UserFeatures?>(options, info4);

        // The library uses this array as the type's property list. It later matches JSON members
        // to it and to the constructor parameters by name.
        return properties;
    }
    // Writes a CreateUserRequest straight to the writer with precomputed property names from the
    // PropName_ fields. This skips converter lookup for each property. The output always contains
    // all five members in a fixed order: username, password, role, channels, features.
    private void CreateUserRequestSerializeHandler(System.Text.Json.Utf8JsonWriter writer, global::Gallenia.Device.Contracts.CreateUserRequest? value)
    {
        // A null instance becomes the JSON literal null rather than an empty object.
        if (value == null)
        {
            // Writes the null literal in place of an object.
            writer.WriteNullValue();
            // Returns early so that no object braces are written for a null instance.
            return;
        }

        // The start and end of the object must stay paired, or the writer produces malformed JSON.
        writer.WriteStartObject();
        // Uses the string overload of WriteString, which writes a JSON null when the string value
        // is null.
        writer.WriteString(PropName_username, value.Username);
        // Writes Password in the same way as Username. The field is always written and is never
        // omitted.
        writer.WriteString(PropName_password, value.Password);
        // Role is written third, keeping the fixed member order.
        writer.WriteString(PropName_role, value.Role);
        // The name must be written before the value, because the list handler writes only a value.
        writer.WritePropertyName(PropName_channels);
        // The list handler writes the Channels value under the property name just written.
        IReadOnlyListInt32SerializeHandler(writer, value.Channels);
        // Writes the property name for Features ahead of its value, the same two-step pattern as
        // Channels.
        writer.WritePropertyName(PropName_features);
        // Delegates to the UserFeatures handler, so any change to how features are written there
        // also shows up inside this object.
        UserFeaturesSerializeHandler(writer, value.Features);
        // Closes the object opened above.
        writer.WriteEndObject();
    }

    // Describes the constructor's five parameters for deserialization. Username, Password and Role
    // have no default value. If the options require constructor parameters to be present, a JSON
    // object missing any of them fails; otherwise the missing parameter receives null. Channels
    // and Features default to null, so {"username":"a","password":"b","role":"c"} produces new
    // CreateUserRequest("a","b","c",null,null).
    private static System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] CreateUserRequestCtorParamInit() => new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
    {
        new()
        {
            // Parameter names are matched to the property metadata to decide which JSON member
            // fills which argument. Position 0 must match the args[0] string cast in the creator.
            Name = "Username",
            ParameterType = typeof(string),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new()
        {
            Name = "Password",
            ParameterType = typeof(string),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new()
        {
            Name = "Role",
            ParameterType = typeof(string),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new()
        {
            Name = "Channels",
            ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<int>),
            Position = 3,
            HasDefaultValue = true,
            DefaultValue = null,
            IsNullable = true,
        },
        new()
        {
            Name = "Features",
            ParameterType = typeof(global::Gallenia.Device.Contracts.UserFeatures),
            Position = 4,
            HasDefaultValue = true,
            DefaultValue = null,
            IsNullable = true,
        },
    };
    // Lazily resolves and caches the DeviceInfoSnapshot type info. The first read asks
    // Options.GetTypeInfo, which resolves through this context, and casts the result to the
    // generic type. Later reads return the stored _DeviceInfoSnapshot.
    public System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.DeviceInfoSnapshot> DeviceInfoSnapshot => _DeviceInfoSnapshot ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.DeviceInfoSnapshot>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.DeviceInfoSnapshot));
}
