/*
 * Constants naming the same manifest, version, asset list, merge, local path and channel request
 * files as EditorFileDef, plus a resource-encoding switch fixed to false.
 */
using UnityEngine;

public class UpdateFileDef
{
	public const bool isEncodeRes = false;

	public const string manifestFileName = "manifestconfig";
	public const string versionFileName = "version.txt";
	public const string resAssetListName = "assetlist";
	public const string mergeConfigName = "mergeconfig";
	public const string localrespathconfigName = "localrespathconfig";
	public const string channelRequestListFile = "channelRequestList.txt";
}
