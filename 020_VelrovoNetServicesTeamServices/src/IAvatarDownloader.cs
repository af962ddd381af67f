/*
 * Declares a disposable downloader that fetches a batch of avatars asynchronously and returns a
 * list of results.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velrovo.Net.Services.TeamServices;

public interface IAvatarDownloader : IDisposable
{
    Task<List<AvatarRequestResult>> DownloadAvatarsAsync(IEnumerable<AvatarRequestData> requestData);
}
