/*
 * MediatR notification that carries the selected event's Type.
 */
using System;
using MediatR;

internal sealed class TypeSelectedNotification : INotification
{
    public Type EventType { get; set; }
}
