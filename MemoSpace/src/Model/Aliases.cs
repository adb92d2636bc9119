/*
 * Names the app's code uses for types that exist under another name: the device list entry is
 * the link-service SDK's HdcDeviceInfo, an album's attributes are AlbumAttrInfo, a cover is the
 * gallery model's CoverInfo, RegexHelper is RexHelper.
 */
global using AlbumAttr = Recreation.CommonLibrary.Model.AlbumAttrInfo;
global using HdcDeviceInfo = Recreation.CommonLibrary.SDK.HdcDeviceInfo;
global using CoverInfo = Recreation.CommonLibrary.Model.CoverInfo;
global using RegexHelper = Recreation.CommonLibrary.Infrastructure.RexHelper;
