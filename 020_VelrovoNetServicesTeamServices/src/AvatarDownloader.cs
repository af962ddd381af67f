using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velrovo.Platform.Web;

namespace Velrovo.Net.Services.TeamServices;

/// <summary>
/// Downloads avatars over HTTP: each request key is the avatar's URL. The results carry the id
/// handed in with the request.
/// </summary>
public class AvatarDownloader : IAvatarDownloader
{
    public async Task<List<AvatarRequestResult>> DownloadAvatarsAsync(IEnumerable<AvatarRequestData> requestData)
    {
        return (await Task.WhenAll(requestData.Select(Download))).ToList();
    }

    private Task<AvatarRequestResult> Download(AvatarRequestData data)
    {
        var done = new TaskCompletionSource<AvatarRequestResult>();
        var request = BinaryWebRequest.Get(data.AvatarRequestKey);
        request.Finished += (s, e) => done.TrySetResult(new AvatarRequestResult(e.Item.Success, data.TeamMemberId, e.Item.Content, e.Item.Exception));
        request.Enqueue();
        return done.Task;
    }

    public void Dispose()
    {
    }
}
