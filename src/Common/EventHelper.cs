using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Common
{
  /// <summary>
  ///   Helper class for invoking events (in a thread safe way).
  /// </summary>
  /// <since>1.0.0</since>
  public static class EventHelper
  {
    /// <summary>
    ///   Dictionary for all EventHandler fields of a class.
    ///   <para>The value is the list of FieldInfo. The key is the type of the class.</para>
    /// </summary>
    private static readonly Dictionary<Type, List<FieldInfo>> EventFieldTable = new Dictionary<Type, List<FieldInfo>>();

    /// <summary>
    ///   Thread-safe invoke of an event without any parameter.
    ///   <para>"Thread-safe" means, that the invoked event can not become <see langword="null" /> for the case,</para>
    ///   <para>that the last event invocation was removed.</para>
    ///   <para>Just do the following to invoke an event: "EventHelper.Raise(MyEvent, this);"</para>
    /// </summary>
    /// <example>
    ///   <code lang="C#">
    ///   class TestClass
    ///   {
    ///       // Delcare the event ...
    ///       // ATTENTION: This statement will generate a C# compiler warning (CS0067)
    ///       // that "This event is never used" -> ignore it. It is needed for the test!
    ///       public event EventHandler ThatEvent;
    /// 
    ///       // This is called by an event handler
    ///       private void RaiseThatEvent ( )
    ///       {
    ///           // Thread-safe raising of the event
    ///           <b>EventHelper.Raise(ThatEvent, this);</b>
    ///       }
    ///   }
    /// </code>
    /// </example>
    /// <param name="handler">The event handler.</param>
    /// <param name="sender">The sender of the event.</param>
    /// <since>1.0.0</since>
    [DebuggerStepThrough]
    public static void Raise( EventHandler handler, object sender )
    {
      // The handler is a parameter, so the caller's event was read once when it was passed.
      // Subscribers removed after that read are still called, and the null test sees no later
      // change.
      if ( handler != null )
        handler( sender, EventArgs.Empty );
    }

    /// <summary>
    ///   Thread-safe invoke of an event.
    ///   <para>"Thread-safe" means, that the invoked event can not become <see langword="null" /> for the case,</para>
    ///   <para>that the last event invocation was removed.</para>
    ///   <para>Just do the following to invoke an event: "EventHelper.Raise(MyEvent, this, new TEventArgs());"</para>
    /// </summary>
    /// <typeparam name="T">The type of the event argument.</typeparam>
    /// <param name="handler">The event handler.</param>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event argument.</param>
    /// <example>
    ///   <code lang="C#">
    ///   class TestClass
    ///   {
    ///       // Delcare the event ...
    ///       // ATTENTION: This statement will generate a C# compiler warning (CS0067)
    ///       // that "This event is never used" -> ignore it. It is needed for the test!
    ///       public event EventHandler<MyEventArgs>ThatEvent;
    /// 
    ///       // This is called by an event handler
    ///       private void RaiseThatEvent ( )
    ///       {
    ///           // Thread-safe raising of the event
    ///           <b>EventHelper.Raise(ThatEvent, this, new MyEventArgs(/*...*/));</b>
    ///       }
    ///   }
    /// </code>
    /// </example>
    /// <since>1.0.0</since>
    [DebuggerStepThrough]
    public static void Raise<T>( EventHandler<T> handler, object sender, T e )
      where T : EventArgs
    {
      // Same single read as above; e is passed on as given, null included.
      if ( handler != null )
        handler( sender, e );
    }

    /// <summary>
    ///   Thread-safe invoke of an event.
    ///   <para>"Thread-safe" means, that the invoked event can not become <see langword="null" /> for the case,</para>
    ///   <para>that the last event invocation was removed.</para>
    ///   <para>
    ///     Just do the following to invoke an event: "EventHelper.Raise(MyEvent, this, delegate { return new
    ///     TEventArgs();});"
    ///   </para>
    /// </summary>
    /// <typeparam name="T">The type of the event argument.</typeparam>
    /// <param name="handler">The event handler.</param>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="createEventArguments">The factory method that creates the event argument.</param>
    /// <example>
    ///   <code lang="C#">
    ///   class TestClass
    ///   {
    ///       // Delcare the event ...
    ///       // ATTENTION: This statement will generate a C# compiler warning (CS0067)
    ///       // that "This event is never used" -> ignore it. It is needed for the test!
    ///       public event EventHandler{Of MyEventArgs}ThatEvent;
    /// 
    ///       // This is called by an event handler
    ///       private void RaiseThatEvent ( )
    ///       {
    ///           // Thread-safe raising of the event
    ///           <b>EventHelper.Raise(ThatEvent, this, () => new MyEventArgs(/*...*/));</b>
    ///       }
    ///   }
    /// </code>
    /// </example>
    /// <since>2.9.0</since>
    [DebuggerStepThrough]
    public static void Raise<T>( EventHandler<T> handler, object sender, Func<T> createEventArguments )
      where T : EventArgs
    {
      // The factory is checked before the subscriber test, so the check runs even when nobody
      // listens.
      ArgumentHelper.AssertNotNull( createEventArguments, "createEventArguments" );

      // The factory runs only when there are subscribers, and all of them receive that one
      // argument instance.
      if ( handler != null )
        handler( sender, createEventArguments() );
    }

    /// <summary>
    ///   Thread-safe invoke of an event.
    ///   <para>"Thread-safe" means, that the invoked event can not become <see langword="null" /> for the case,</para>
    ///   <para>that the last event invocation was removed.</para>
    /// </summary>
    /// <param name="handler">An event handler.</param>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event's argument.</param>
    /// <example>
    ///   <code lang="C#">
    ///   class TestClass
    ///   {
    ///       // Delcare the event ...
    ///       // ATTENTION: This statement will generate a C# compiler warning (CS0067)
    ///       // that "This event is never used" -> ignore it. It is needed for the test!
    ///       public event EventHandler<MyEventArgs>ThatEvent;
    /// 
    ///       // This is called by an event handler
    ///       private void RaiseThatEvent ( )
    ///       {
    ///           // Thread-safe raising of the event
    ///           <b>EventHelper.Raise(ThatEvent, this, new MyEventArgs(/*...*/));</b>
    ///       }
    ///   }
    /// </code>
    /// </example>
    /// <since>1.0.0</since>
    [DebuggerStepThrough]
    public static void Raise( Delegate handler, object sender, EventArgs e )
    {
      // DynamicInvoke binds late. A handler whose parameters do not accept sender and e fails at
      // run time, and exceptions thrown by a handler arrive wrapped in TargetInvocationException.
      if ( handler != null )
        handler.DynamicInvoke( sender, e );
    }

    /// <summary>
    ///   Thread-safe asynchronous invoke of an event.
    /// </summary>
    /// <param name="handler">An event handler.</param>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="callback">The called method of event after invokation.</param>
    /// <param name="asyncState">Whatever.</param>
    /// <since>1.0.0</since>
    [DebuggerStepThrough]
    public static void BeginRaise( EventHandler handler, object sender, AsyncCallback callback, object asyncState )
    {
      if ( handler != null )
      {
        // BeginInvoke accepts only a delegate with a single target, so each subscriber is started
        // on its own. The callback then runs once per subscriber, all sharing asyncState.
        foreach ( EventHandler delegateToInvoke in handler.GetInvocationList() )
        {
          delegateToInvoke.BeginInvoke( sender, EventArgs.Empty, callback, asyncState );
        }
      }
    }

    /// <summary>
    ///   Thread-safe asynchronous invoke of an event.
    /// </summary>
    /// <typeparam name="T">Inherited EventArgs class</typeparam>
    /// <param name="handler">An event handler.</param>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event's argument.</param>
    /// <param name="callback">The called method of event after invokation.</param>
    /// <param name="asyncState">Whatever.</param>
    /// <since>1.0.0</since>
    [DebuggerStepThrough]
    public static void BeginRaise<T>( EventHandler<T> handler, object sender, T e, AsyncCallback callback, object asyncState )
      where T : EventArgs
    {
      if ( handler != null )
      {
        // Split per subscriber for the same single-target rule of BeginInvoke.
        foreach ( EventHandler<T> delegateToInvoke in handler.GetInvocationList() )
        {
          delegateToInvoke.BeginInvoke( sender, e, callback, asyncState );
        }
      }
    }

    /// <summary>
    ///   Thread-safe asynchronous invoke of an event.
    /// </summary>
    /// <typeparam name="T">Inherited EventArgs class</typeparam>
    /// <param name="handler">An event handler.</param>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="createEventArguments">A function to create the event's argument.</param>
    /// <param name="callback">The called method of event after invokation.</param>
    /// <param name="asyncState">Whatever.</param>
    /// <since>2.9.0</since>
    [DebuggerStepThrough]
    public static void BeginRaise<T>( EventHandler<T> handler, object sender, Func<T> createEventArguments, AsyncCallback callback, object asyncState )
      where T : EventArgs
    {
      ArgumentHelper.AssertNotNull( createEventArguments, "createEventArguments" );

      if ( handler != null )
      {
        foreach ( EventHandler<T> delegateToInvoke in handler.GetInvocationList() )
        {
          // Unlike the synchronous overload, the factory runs once per subscriber, so each
          // asynchronous call gets its own argument object.
          delegateToInvoke.BeginInvoke( sender, createEventArguments(), callback, asyncState );
        }
      }
    }

    /// <summary>
    ///   Gets the binding flags used to search events, fields and methods.
    /// </summary>
    /// <returns>The binding flags.</returns>
    [SpecialName]
    private static BindingFlags getSearchFlags()
    {
      // Covers static and instance, public and non-public members. IgnoreCase makes the name
      // lookups that use these flags match regardless of case.
      return BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    }

    /// <summary>
    ///   Get all event fields - of the type EventHandler or a derived class.
    /// </summary>
    /// <returns>The array with all event fields - empty if no event fields exists.</returns>
    /// <param name="startType">The required type.</param>
    private static List<FieldInfo> getEventFields( Type startType )
    {
      lock ( EventFieldTable )
      {
        // Is value already stored ?
        if ( EventFieldTable.ContainsKey( startType ) )
          return EventFieldTable[ startType ];
        // Search all event fields
        var result = new List<FieldInfo>();
        // The result, an empty list included, is cached per runtime type, so the reflection scan
        // runs once per type.
        storeEventFieldList( startType, result );
        EventFieldTable.Add( startType, result );
        return result;
      }
    }

    /// <summary>
    ///   Get all event fields - of the type EventHandler or a derived class.
    /// </summary>
    /// <param name="startType">The required type.</param>
    /// <param name="resultList">This list with FieldInfo items will be filled.</param>
    private static void storeEventFieldList( Type startType, List<FieldInfo> resultList )
    {
      // Loop over all events
      foreach ( EventInfo eventInfo in startType.GetEvents( getSearchFlags() ) )
      {
        // Get the field with the event's name from the declaring type
        Type      declaringType = eventInfo.DeclaringType;
        // A field-like event keeps its delegate in a field of the same name, and a private field
        // is only found on the type that declares it, hence the lookup there. Events with their
        // own add and remove usually have no such field and are skipped.
        FieldInfo fieldInfo     = declaringType.GetField( eventInfo.Name, getSearchFlags() );
        if ( fieldInfo != null )
          resultList.Add( fieldInfo );
      }
    }

    /// <summary>
    ///   Gets the event handler list of the passed object.
    /// </summary>
    /// <returns>The event handler list of the object.</returns>
    /// <param name="startType">The required type.</param>
    /// <param name="obj">The object that holds the event handler list.</param>
    private static EventHandlerList getEventHandlerList( Type startType, object obj )
    {
      // Get event handler list - code like:
      // EventHandlerList events = MyClass.Events;
      MethodInfo listMethod = startType.GetMethod( "get_Events", getSearchFlags() );
      // Calls the Events property getter by its accessor name, as on
      // System.ComponentModel.Component, passing no arguments.
      return ( EventHandlerList ) listMethod.Invoke( obj, new object[ 0 ] );
    }

    /// <summary>
    ///   Removes all event handler on the passed object.
    /// </summary>
    /// <param name="obj">The object on which the event handlers should be removed.</param>
    public static void RemoveAllEventHandlers( object obj )
    {
      // The empty name is the marker RemoveEventHandler reads as "every event".
      RemoveEventHandler( obj, "" );
    }

    /// <summary>
    ///   Removes all event handler with the specified name on the passed object.
    /// </summary>
    /// <param name="obj">Object to which these event handlers should be remove</param>
    /// <param name="eventName">Name of the event handler which should be removed. if empty all event handlers will be removed.</param>
    public static void RemoveEventHandler( object obj, string eventName )
    {
      // A null object is ignored rather than rejected.
      if ( obj == null )
        return;

      Type              type              = obj.GetType();
      List<FieldInfo>   eventFieldInfoList = getEventFields( type );
      // Fetched lazily, at most once per call, and only if a static event field matches.
      EventHandlerList  eventHandlerList   = null;
      // Loop over all events
      foreach ( FieldInfo eventFieldInfo in eventFieldInfoList )
      {
        // Field names are matched case-insensitively; an empty eventName lets every field through.
        if ( eventName != "" && string.Compare( eventName, eventFieldInfo.Name, true ) != 0 )
          continue;

        // Check, if event is static
        if ( eventFieldInfo.IsStatic && !typeof( Delegate ).IsAssignableFrom( eventFieldInfo.FieldType ) )
        {
          // Get EventHandlerList on demand
          if ( eventHandlerList == null )
            eventHandlerList = getEventHandlerList( type, obj );
          // Get the key object to get the specific list
          object key = eventFieldInfo.GetValue( obj );
          // Get the list -> if list is not null, remove all entries
          Delegate listHead = eventHandlerList[ key ];
          // For a static field, its value is a key, and the handlers live in this object's
          // EventHandlerList under that key. Null means nothing is subscribed.
          if ( listHead != null )
          {
            // The invocation list is a copy, so removing handlers through the event does not
            // disturb the loop.
            Delegate[] delegateList = listHead.GetInvocationList();
            if ( delegateList != null )
            {
              EventInfo eventInfo = type.GetEvent( eventFieldInfo.Name, getSearchFlags() );
              foreach ( Delegate toRemove in delegateList )
              {
                // Removal goes through the event's remove accessor, so any logic there runs for
                // each handler.
                eventInfo.RemoveEventHandler( obj, toRemove );
              }
            }
          }
        }
        else
        {
          // The field holds the delegate itself (instance or static field-like event)
          EventInfo eventInfo = type.GetEvent( eventFieldInfo.Name, getSearchFlags() );
          if ( eventInfo != null )
          {
            object val = eventFieldInfo.GetValue( obj );
            // A field holding null, meaning no subscribers, fails this test and is skipped.
            if ( val is Delegate multiDelegate )
            {
              foreach ( Delegate singleDelegate in multiDelegate.GetInvocationList() )
              {
                // Each subscriber is removed one at a time through the event's remove accessor.
                eventInfo.RemoveEventHandler( obj, singleDelegate );
              }
            }
          }
        }
      }
    }

    /// <summary>
    ///   An asynchronous result that is always completed.
    /// </summary>
    private sealed class CompletedAsyncResult : IAsyncResult
    {
      private WaitHandle waitHandle;
      private readonly object asyncState;

      public CompletedAsyncResult( object asyncState )
      {
        this.asyncState = asyncState;
      }

      public object AsyncState => asyncState;

      public WaitHandle AsyncWaitHandle
      {
        get
        {
          if ( waitHandle == null )
            waitHandle = new ManualResetEvent( true );
          return waitHandle;
        }
      }

      public bool CompletedSynchronously => false;

      public bool IsCompleted => true;
    }
  }
}
