/*
 * Declares small contracts: a current task type, a subject and handler pair where handlers accept
 * only class subjects, an untyped object pool, and a localized price hook.
 */
using UnityEngine;

public interface IActivityTaskTypeInterface
{
    ActivityTaskType CurrTaskType { get; }
}

public interface ISubject
{
    void Trigger();
}

public interface IEventHandler<Type> where Type : class, ISubject
{
    void OnNotify(Type message);
}

public interface IObjectPool
{
    object Alloc();
    void Free(object obj);
    void Shrink();
}

public interface IPriceLocalizable
{
    void RefreshLocalizedPrice(string localizedPriceString);
}
