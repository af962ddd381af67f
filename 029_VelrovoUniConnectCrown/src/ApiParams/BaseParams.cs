/*
 * Declares contracts for parameter objects that fetch results page by page, or that track a
 * timecode across repeated long-polling queries.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiParams;

interface IPageableParam
{
    int Page { get; set; }
    int PageSize { get; set; }

    void ResetPaging();
    bool NeedMorePages(ObjectList temporaryResponse);
}

interface ITimecodedParam
{
    void UpdateTimecodeFrom(ObjectList resultList);

    TimecodedList? FindResult(ObjectList resultList);
    void InvokeLongPollingCallback(ObjectList resultList);
}
