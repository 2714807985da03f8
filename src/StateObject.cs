/*
 * Pairs one socket with its own 1024-byte receive buffer, allocated per instance.
 */
using UnityEngine;
using CyraLio;
using System.Net.Sockets;

public class StateObject
{
    public Socket _WorkSocket = null;
    public const int _BufferSize = 1024;
    public byte[] _ReceiveBuffer = new byte[_BufferSize];
}
