/*
 * Holds eleven serialized TutorialUI references, ten numbered combat tutorials and one store
 * tutorial. Each is exposed through a read-only property that returns the matching field
 * unchanged.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialData
{
    /// <summary>
    /// The fields are public so Unity's serializer can store them. [Serializable] on the class lets
    /// the whole set be embedded in another serialized object, while the properties below give code
    /// read-only access.
    /// </summary>
    public TutorialUI _combat1;

    public TutorialUI _combat2;

    public TutorialUI _combat3;

    public TutorialUI _combat4;

    public TutorialUI _combat5;

    public TutorialUI _combat6;

    public TutorialUI _combat7;

    public TutorialUI _combat8;

    public TutorialUI _combat9;

    public TutorialUI _combat10;

    public TutorialUI _store;

    public TutorialUI Combat1
    {
        get { return _combat1; }
    }

    public TutorialUI Combat2
    {
        get { return _combat2; }
    }

    public TutorialUI Combat3
    {
        get { return _combat3; }
    }

    public TutorialUI Combat4
    {
        get { return _combat4; }
    }

    public TutorialUI Combat5
    {
        get { return _combat5; }
    }

    public TutorialUI Combat6
    {
        get { return _combat6; }
    }

    public TutorialUI Combat7
    {
        get { return _combat7; }
    }

    public TutorialUI Combat8
    {
        get { return _combat8; }
    }

    public TutorialUI Combat9
    {
        get { return _combat9; }
    }

    public TutorialUI Combat10
    {
        get { return _combat10; }
    }

    public TutorialUI Store
    {
        get { return _store; }
    }
}
