/*
 * The events the app's view models and helpers publish to each other through the event
 * aggregator, with their payload types.
 */
using Prism.Events;
using Recreation.CommonLibrary.Model;
using Recreation.CommonLibrary.SDK;
using Recreation.EntitiesLibrary.Photo;
using System;
using System.Collections.Generic;

namespace MemoSpace.Events
{
    public class HideTopBarFunctionsEvent : PubSubEvent
    {
    }

    public class RestoreEvent : PubSubEvent
    {
    }

    public class DeleteEvent : PubSubEvent
    {
    }

    public class ShowInformationEvent : PubSubEvent
    {
    }

    public class ShareEvent : PubSubEvent
    {
    }

    public class DownloadEvent : PubSubEvent
    {
    }

    public class UploadEvent : PubSubEvent
    {
    }

    public class CreateFolderEvent : PubSubEvent
    {
    }

    public class GoForwardEvent : PubSubEvent
    {
    }

    public class GoBackEvent : PubSubEvent
    {
    }

    public class DataChangedEvent : PubSubEvent
    {
    }

    public class NavigatedShowWindowEvent : PubSubEvent
    {
    }

    public class ExitAppEvent : PubSubEvent
    {
    }

    public class StopServiceEvent : PubSubEvent
    {
    }

    public class SyncDeleteCacheDataFileEvent : PubSubEvent
    {
    }

    public class StopTimerEvent : PubSubEvent
    {
    }

    public class StartTimerEvent : PubSubEvent
    {
    }

    public class StopCheckUpdateEvent : PubSubEvent
    {
    }

    public class RefreshCheckUpdateTimeEvent : PubSubEvent
    {
    }

    public class WizardFinishedEvent : PubSubEvent
    {
    }

    public class CloseWizardEvent : PubSubEvent
    {
    }

    public class WizardEnterSyncDiskEvent : PubSubEvent
    {
    }

    public class RecycleBinClearEvent : PubSubEvent
    {
    }

    public class RecycleBinDeleteEvent : PubSubEvent
    {
    }

    public class RecycleBinRestoreEvent : PubSubEvent
    {
    }

    public class AllRetryForSyncFailedEvent : PubSubEvent
    {
    }

    public class StartSyncingEvent : PubSubEvent
    {
    }

    public class ResetHeartBeatRetryEvent : PubSubEvent
    {
    }

    public class ListModeChangedEvent : PubSubEvent<bool>
    {
    }

    public class ListModeChangedFromNavigationEvent : PubSubEvent<bool>
    {
    }

    public class DateModeChangedEvent : PubSubEvent<bool>
    {
    }

    public class DateModeChangedFromNavigationEvent : PubSubEvent<bool>
    {
    }

    public class FavoritesEvent : PubSubEvent<bool>
    {
    }

    public class FavoritesChangedFromNavigationEvent : PubSubEvent<bool>
    {
    }

    public class NetworkEvent : PubSubEvent<bool>
    {
    }

    public class SyncIsStartEvent : PubSubEvent<bool>
    {
    }

    public class IsUpdateEvent : PubSubEvent<bool>
    {
    }

    public class ExceptionVisibleChangedEvent : PubSubEvent<bool>
    {
    }

    public class RecycleBinCountEvent : PubSubEvent<bool>
    {
    }

    public class RecycleBinSelectedFilesEvent : PubSubEvent<bool>
    {
    }

    public class SynUsingEvent : PubSubEvent<bool>
    {
    }

    public class SyncDiskDirVisibilityCompletedEvent : PubSubEvent<bool>
    {
    }

    public class TitleEvent : PubSubEvent<string>
    {
    }

    public class ShowMessageEvent : PubSubEvent<string>
    {
    }

    public class UpdateSyncCacheDataEvent : PubSubEvent<string>
    {
    }

    public class DownloadCountChangedEvent : PubSubEvent<int>
    {
    }

    public class NavigatedEnableEvent : PubSubEvent<Tuple<bool, bool>>
    {
    }

    public class SelectedMenuEvent : PubSubEvent<SelectedMenuEventArgs>
    {
    }

    public class SortEvent : PubSubEvent<SortEventArgs>
    {
    }

    public class SortChangedFromNavigationEvent : PubSubEvent<SortEventArgs>
    {
    }

    public class ToggleDeviceChangedEvent : PubSubEvent<HdcDeviceInfo>
    {
    }

    public class TopBarFunctionStatusEvent : PubSubEvent<TopBarFunctionStatus>
    {
    }

    public class TopBarMultiFunctionStatusEvent : PubSubEvent<List<TopBarFunctionStatus>>
    {
    }

    public class KeywordChangedEvent : PubSubEvent<KeywordChangedEventArgs>
    {
    }

    public class MenuRefreshEvent : PubSubEvent<MenuRefreshEventArgs>
    {
    }

    public class ExceptionChangedEvent : PubSubEvent<ExceptionMessage>
    {
    }

    public class TransferCountChangedEvent : PubSubEvent<TransferCountModel>
    {
    }

    public class PauseSyncingEvent : PubSubEvent<PauseTime>
    {
    }

    public class ExitAppClientEvent : PubSubEvent<Tuple<uint, uint, bool>>
    {
    }

    public class UpdateSyncIsSuccessEvent : PubSubEvent<Tuple<bool, SettingFunctionType>>
    {
    }

    public class BroadcastDataEvent : PubSubEvent<InclPhoto<List<AllAssetEntity>>>
    {
    }

    public class IPCNoticeEvent : PubSubEvent<IPCData>
    {
    }

    public class WizardStepChangedEvent : PubSubEvent<WizardStepType>
    {
    }
}
