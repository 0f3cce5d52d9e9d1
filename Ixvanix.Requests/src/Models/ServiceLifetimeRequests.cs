using MediatR;

namespace Ixvanix.Requests.Models;

/// <summary>Start-up request: ContainerService collects every class that implements it.</summary>
public interface IInitializeServiceRequest : IRequest { }

/// <summary>Shut-down request: ContainerService collects every class that implements it.</summary>
public interface IFinalizeServiceRequest : IRequest { }
