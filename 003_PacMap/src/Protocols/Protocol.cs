using System;
using PacMap.Packet;
using PacMap.General;
using PacMap.Anonymize;

namespace PacMap.Protocols
{
  /// <summary>
  /// Base layer of a parsed packet: keeps the raw bytes of this layer and the next layer, if one
  /// was recognised, in child.
  /// </summary>
  public class Protocol
  {
    protected byte[] content;
    protected Protocol child;
    protected Packet.Packet packet;
    protected string mainInformation = "";
    protected string shortName = "";
    protected int totalLength;

    public Protocol(byte[] input, Packet.Packet owner)
    {
      content = input;
      packet = owner;
      // The length is taken once here, so it still holds the original size even if Anonymize later
      // replaces content.
      totalLength = content.Length;
    }
    
    /// <summary>
    /// Property returns true of this protocol has a child (protocol)
    /// </summary>
    public bool HasChild
    {
      get
      {
        if (child != null) return true;
        else return false;
      }
    }
    
    /// <summary>
    /// returns the child of the protocol
    /// </summary>
    public Protocol Child
    {
      get
      {
        return child;
      }
    }

    /// <summary>
    /// returns the short name of the protocol
    /// </summary>
    /// <returns>short name of the protocol e.g. IPv4, TCP</returns>
    public string Name
    {
      get
      {
        return shortName;
      }
    }
    
    /// <summary>
    /// returns total length of the protocol
    /// </summary>
    public int TotalLength
    {
      get { return totalLength; }
    }
        
    /// <summary>
    /// Method saves pieces of the packet to the array of bytes
    /// </summary>
    /// <returns>The array with the saved protocol/packet</returns>
    public virtual byte[] Save()
    {
      return content;
    }
        
    /// <summary>
    /// Anonymizes the single packet (without file) according to the AnonymizeSettings
    /// </summary>
    public virtual void Anonymize()
    {
      Anonymizator a = new Anonymizator();
      object output = null;
      // The length passed as tag is boxed as int, which AnonMap reads as an unspecified byte run
      // of that size, so the whole layer is treated as one block.
      a.AnonMap(content as object, out output, packet.AnonSettings.General, packet.AnonSettings.General_ReplaceWith, content.Length);
      // For Static the same array is filled in place, but for Dynamic and Hash a new array is
      // returned, so content must be reassigned.
      content = (byte[])output;
    }
        
    /// <summary>
    /// Provides the object (BACKEND - non GUI) with full information about the protocol
    /// </summary>
    /// <returns></returns>
    public virtual object GetFullInformation()
    {
      return null;
    }
    
    /// <summary>
    /// Overrided ToString() method
    /// </summary>
    /// <returns>The main information to show in packet's TreeView</returns>
    override public string ToString()
    {
      return String.Format("{0}", ConsoleGraphics.CleanColors(mainInformation));
    }
  }
}
