/*
 * Event LanguageManager fires after a language change; Data returns itself for chaining.
 */
using UnityEngine;

public class LanguageChangedEvent : Subject<LanguageChangedEvent>
{
    public LanguageChangedEvent Data()
    {
        return this;
    }
}
