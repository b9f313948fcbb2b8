// Small value holders the code builds in place of anonymous objects (serialized to JSON or read
// back by name); they stand in the global namespace, where its callers in every folder reach them.

internal sealed class CodeAccountPair<TCode, TAccountId>
{
    public CodeAccountPair(TCode code, TAccountId accountId) { Code = code; AccountId = accountId; }
    public TCode Code { get; }
    public TAccountId AccountId { get; }
}

internal sealed class RequestPayload<TCode, TAccountId, TAppKey>
{
    public RequestPayload(TCode code, TAccountId accountId, TAppKey appKey) { Code = code; AccountId = accountId; AppKey = appKey; }
    public TCode Code { get; }
    public TAccountId AccountId { get; }
    public TAppKey AppKey { get; }
}

internal sealed class IdNamePair<TId, TName>
{
    public IdNamePair(TId id, TName name) { Id = id; Name = name; }
    public TId Id { get; }
    public TName Name { get; }
}

internal sealed class GroupCount<TKey, TValue>
{
    public GroupCount(TKey key, TValue value) { Key = key; Value = value; }
    public TKey Key { get; }
    public TValue Value { get; }
}

internal sealed class ValueBox<T>
{
    public ValueBox(T value) { Value = value; }
    public T Value { get; }
}
