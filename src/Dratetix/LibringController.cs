/*
 * Buffers analytics events in a fixed set of reusable slots and, once every timestampUpdate
 * seconds, posts them as one JSON document to the event tracker. LibringController fills slots
 * through its send methods, serialises the filled ones, queues the web request and resets the slot
 * index. JsonWriter nests the batch under the device identifier and the batch timestamp. Events
 * that arrive after all eventLimit slots are filled in one interval are dropped. Finished requests
 * leave the queue one per frame, and only from the head.
 */
using System;
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace Dratetix
{
  public sealed class JsonWriter
  {
    public string contactCode = "unknown";
    public string timestamp;
    private StringBuilder _builder;
    public JsonWriter()
    {
      _builder = new StringBuilder();
    }
    
    /// <summary>
    /// Writes only the first count events. With contactCode "abc" and timestamp "T", the result has
    /// the shape {"libring":{"abc":{"events":{"T":[...]}}}}. Each event carries source, event_type
    /// and a metadata object with name. A "page_view" event adds action and label, and a "purchase"
    /// event adds a products object keyed by product id. Values are appended exactly as they are.
    /// </summary>
    public string generate(List<LibringEvent> events, int count)
    {
      _builder.Length = 0;
      _builder.Append("{\"libring\":{\"");
      _builder.Append(contactCode);
      _builder.Append("\":{\"events\":{\"");
      _builder.Append(timestamp );
      _builder.Append("\":[");

      LibringEvent e = null;
      for(int i = 0; i < count; i++)
      {
        e = events[i];
        if(i > 0)
        {
          _builder.Append(",{");
        }
        else
        {
          _builder.Append("{");
        }
        _builder.Append("\"source\":\"");
        _builder.Append(e.source);
        _builder.Append("\",\"event_type\":\"");
        _builder.Append(e.type);
        _builder.Append("\",\"metadata\":{");
        _builder.Append("\"name\":\"");
        _builder.Append(e.name);
        _builder.Append("\"");
        if(e.type == "page_view")
        {
          _builder.Append(",\"action\":\"");
          _builder.Append(e.action);
          _builder.Append("\",\"label\":\"");
          _builder.Append(e.label);
          _builder.Append("\"");
        }
        _builder.Append("}");
        
        if (e.type == "purchase")
        {
          _builder.Append(",\"products\":{");
          _builder.Append("\"");
          _builder.Append(e.productId);
          _builder.Append("\":{\"name\":\"");
          _builder.Append(e.productId);
          _builder.Append("\",\"unit_amount\":\"");
          _builder.Append(e.unitPrice);
          // Quantity is always written as "1", and the unit amount is written as a string.
          _builder.Append("\",\"quantity\":\"1\"}");
          _builder.Append("}");
        }
        _builder.Append("}");
      }

      _builder.Append("]}}}}");    

      return _builder.ToString();
    }
  }
  
  public sealed class LibringEvent
  {
    public string type;
    public string name;
    public string source;
    public string productId;
    public string unitPrice;
    public string action;
    public string label;
    public LibringEvent() {}
  }
  
  public sealed class LibringController : PersistentSingleton<LibringController>
  {
    private Queue<WWW> _requestQueue;
    private List<LibringEvent> _events;
    private JsonWriter _writer;
    private string _timestamp;
    private float _stampTicks = 0.0f;
    private int _eventIdx = 0;
    private const string TOKEN = "YOUR_LIBRING_API_TOKEN";
    private const string TRACKER_URL = "https://api.libring.com/v2/event_tracker";
    
    public float timestampUpdate = 1.0f;
    public int eventLimit = 20;
    
    public void sendPurchaseEvent(string name, string source, string item, string price)
    {
      if(_eventIdx < eventLimit)
      {
        // Slots are reused without being cleared, so fields from an earlier event may remain;
        // generate writes only the fields that match the slot's type.
        LibringEvent e = _events[_eventIdx];
        e.type = "purchase";
        e.name = name;
        e.source = source;
        e.productId = item;
        e.unitPrice = price;
        _eventIdx++;
      }
    }
    
    public void sendPageEvent(string name, string source, string action, string label)
    {
      if(_eventIdx < eventLimit)
      {
        LibringEvent e = _events[_eventIdx];
        e.type = "page_view";
        e.name = name;
        e.source = source;
        e.action = action;
        e.label = label;
        _eventIdx++;
      }
    }
    
    public void sendEvent(string type, string name, string source)
    {
      if(_eventIdx < eventLimit)
      {
        LibringEvent e = _events[_eventIdx];
        e.type = type;
        e.name = name ;
        e.source = source;
        _eventIdx++;
      }
    }
    
    void Awake()
    {
      _requestQueue = new Queue<WWW>();
      // The number of slots is fixed by eventLimit as it stands when Awake runs, and the send
      // methods index into them by _eventIdx.
      _events = new List<LibringEvent>(20);
      for(int i =0 ; i < eventLimit ; i++)
      {
        _events.Add(new LibringEvent());
      }
      // The timestamp labels the batch being gathered and is refreshed only after that batch is
      // sent.
      _timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ffff");
      _writer = new JsonWriter();
      _writer.contactCode = SystemInfo.deviceUniqueIdentifier;
    }

    void Update()
    {
      _stampTicks += Time.deltaTime;
      if(_stampTicks >= timestampUpdate)
      {
        // Subtracting instead of zeroing keeps the leftover time, so a 1.3 s frame with a 1.0 s
        // interval leaves 0.3 s toward the next send.
        _stampTicks -= timestampUpdate;
        _sendBufferedEvents();
        _timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ffff");
      }

      if(_requestQueue.Count > 0)
      {
        WWW peek = _requestQueue.Peek();
        // A request that finishes behind an unfinished one waits until it reaches the head of the
        // queue.
        if(peek.isDone)
        {
          _requestQueue.Dequeue().Dispose();
        }
      }
    }

    /// <summary>
    /// Disposes the requests still in flight when the controller is destroyed.
    /// </summary>
    void OnDestroy()
    {
      while(_requestQueue.Count > 0)
      {
        WWW request = _requestQueue.Dequeue();
        if(request != null && !request.isDone)
        {
          request.Dispose(); 
        }
      }
    }
    
    void _sendBufferedEvents()
    {
      _writer.timestamp = _timestamp;
      // The JSON is built even for an empty batch but is posted only when events were recorded;
      // either way the index returns to 0.
      string json = _writer.generate(_events, _eventIdx);
      
      if(_eventIdx > 0)
      {
        // The body is ASCII-encoded, and Encoding.ASCII replaces any character outside ASCII.
        byte[] data = Encoding.ASCII.GetBytes(json.ToCharArray());
        WWWForm form = new WWWForm();
        // The headers come from a fresh WWWForm's table, with an authorization header and a JSON
        // content type added.
        Hashtable headers = form.headers;
        headers["Authorization"] = "Token " + TOKEN;
        headers["Content-Type"] = "application/json";
        WWW libringRequest = new WWW(TRACKER_URL, data, headers);
        _requestQueue.Enqueue(libringRequest);
      }
      _eventIdx = 0;
    }
  }
}
