/*
 * The app's device list entry is the link-service SDK's HdcDeviceInfo: files that import
 * MemoSpace.Model see it under that name.
 */
global using HdcDeviceInfo = Recreation.CommonLibrary.SDK.HdcDeviceInfo;
