using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

namespace Opc.Serializing
{
		public partial class Serialize
		{
				/// <summary>
				/// Decodes `length` consecutive elements with the given element decoder and returns
				/// them as an array in stream order. A length of 0 yields an empty array, not null.
				/// Callers handle the -1 "null array" marker before calling here.
				/// </summary>
				private static T[] DecodeArray<T>(int length, System.IO.Stream stream, Func<System.IO.Stream, T> decode)
				{
						// The length check runs only when the stream can report its length. It
						// assumes each element takes at least one byte, so a count larger than the
						// bytes left is rejected before any element is decoded. Example: with 10
						// bytes left and a count of 11, this throws at once rather than after
						// reading 10 elements. Non-seekable streams skip the check and fail inside
						// the element decoder instead.
						if (stream.CanSeek && length > stream.Length - stream.Position)
						{
								throw new EndOfStreamException();
						}
						// Elements are collected in a list and copied out at the end, so a failure
						// part-way through discards the partial elements rather than returning a
						// short array.
						List<T> items = new List<T>();
						for (int i = 0; i < length; i++)
						{
								items.Add(decode(stream));
						}
						return items.ToArray();
				}

				public static void EncodeReadRequest(Opc.Types.ReadRequest obj, System.IO.Stream stream)
				{
						// A null message is encoded as a default-constructed one. The stream
						// therefore always holds every field, and the decoder, which reads fields
						// unconditionally, stays aligned. A null input decodes back as a default
						// instance, not as null.
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.ReadRequest();
						}
						// Field Name= RequestHeader, Type= RequestHeader, IsSimpleType= False, IsEnumeratedType= False
						EncodeRequestHeader(obj.RequestHeader, stream);
						// Field Name= MaxAge, Type= Double, IsSimpleType= True, IsEnumeratedType= False
						EncodeDouble(obj.MaxAge, stream);
						// Field Name= TimestampsToReturn, Type= TimestampsToReturn, IsSimpleType= False, IsEnumeratedType= True
						EncodeInt32((int)obj.TimestampsToReturn, stream);
						// Field Name= NodesToRead, Type= ReadValueId, IsSimpleType= False, IsEnumeratedType= False
						if (obj.NodesToRead == null)
						{
								// -1 is the null-array marker, which keeps "no array" distinct
								// from "empty array" (count 0). The matching decoder tests `lenfld
								// > -1` to tell them apart.
								EncodeInt32(-1, stream);
						}
						else
						{
								EncodeInt32(obj.NodesToRead.Length, stream);
								for (int fld = 0; fld < obj.NodesToRead.Length; fld++)
								{
										EncodeReadValueId(obj.NodesToRead[fld], stream);
								}
						}
				}

				/// <summary>
				/// Reads fields in exactly the order EncodeReadRequest writes them. There are no
				/// field tags or lengths, so reordering, adding or removing a field on one side
				/// alone shifts every later field.
				/// </summary>
				public static Opc.Types.ReadRequest DecodeReadRequest(System.IO.Stream stream)
				{
						Opc.Types.ReadRequest new_obj = new Opc.Types.ReadRequest();
						// Field Name= RequestHeader, Type= RequestHeader, IsSimpleType= False, IsEnumeratedType= False
						new_obj.RequestHeader = DecodeRequestHeader(stream);
						// Field Name= MaxAge, Type= Double, IsSimpleType= True, IsEnumeratedType= False
						new_obj.MaxAge = DecodeDouble(stream);
						// Field Name= TimestampsToReturn, Type= TimestampsToReturn, IsSimpleType= False, IsEnumeratedType= True
						new_obj.TimestampsToReturn = (Opc.Types.TimestampsToReturn)DecodeInt32(stream);
						// Field Name= NodesToRead, Type= ReadValueId, IsSimpleType= False, IsEnumeratedType= False
						int lenfld = DecodeInt32(stream);
						// A count of -1 marks an array that was null when encoded, so the field is
						// left at the value the new object's constructor gives it. A count of 0
						// produces an empty array, so null and empty survive a round trip as
						// distinct values.
						if (lenfld > -1)
						{
								new_obj.NodesToRead = DecodeArray<Opc.Types.ReadValueId>(lenfld, stream, DecodeReadValueId);
						}

						return new_obj;
				}

				/// <summary>
				/// Writes the header, then two arrays, each as a count or -1 followed by its
				/// elements. The decoder relies on the Results array being written before
				/// DiagnosticInfos.
				/// </summary>
				public static void EncodeReadResponse(Opc.Types.ReadResponse obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.ReadResponse();
						}
						// Field Name= ResponseHeader, Type= ResponseHeader, IsSimpleType= False, IsEnumeratedType= False
						EncodeResponseHeader(obj.ResponseHeader, stream);
						// Field Name= Results, Type= DataValue, IsSimpleType= False, IsEnumeratedType= False
						if (obj.Results == null)
						{
								EncodeInt32(-1, stream);
						}
						else
						{
								EncodeInt32(obj.Results.Length, stream);
								for (int fld = 0; fld < obj.Results.Length; fld++)
								{
										EncodeDataValue(obj.Results[fld], stream);
								}
						}
						// Field Name= DiagnosticInfos, Type= DiagnosticInfo, IsSimpleType= False, IsEnumeratedType= False
						if (obj.DiagnosticInfos == null)
						{
								EncodeInt32(-1, stream);
						}
						else
						{
								EncodeInt32(obj.DiagnosticInfos.Length, stream);
								for (int fld = 0; fld < obj.DiagnosticInfos.Length; fld++)
								{
										EncodeDiagnosticInfo(obj.DiagnosticInfos[fld], stream);
								}
						}
				}

				/// <summary>
				/// The two arrays are read in the same order they were written. Each has its own
				/// count, so one being null does not affect the other.
				/// </summary>
				public static Opc.Types.ReadResponse DecodeReadResponse(System.IO.Stream stream)
				{
						Opc.Types.ReadResponse new_obj = new Opc.Types.ReadResponse();
						// Field Name= ResponseHeader, Type= ResponseHeader, IsSimpleType= False, IsEnumeratedType= False
						new_obj.ResponseHeader = DecodeResponseHeader(stream);
						// Field Name= Results, Type= DataValue, IsSimpleType= False, IsEnumeratedType= False
						int lenfld = DecodeInt32(stream);
						if (lenfld > -1)
						{
								new_obj.Results = DecodeArray<Opc.Types.DataValue>(lenfld, stream, DecodeDataValue);
						}
						// Field Name= DiagnosticInfos, Type= DiagnosticInfo, IsSimpleType= False, IsEnumeratedType= False
						int lenfld0 = DecodeInt32(stream);
						if (lenfld0 > -1)
						{
								new_obj.DiagnosticInfos = DecodeArray<Opc.Types.DiagnosticInfo>(lenfld0, stream, DecodeDiagnosticInfo);
						}

						return new_obj;
				}

				/// <summary>
				/// Field order is ServerId, ServiceLevel, ServerState. ServiceLevel takes a single
				/// byte, so a change of its type would shift the fields after it.
				/// </summary>
				public static void EncodeRedundantServerDataType(Opc.Types.RedundantServerDataType obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.RedundantServerDataType();
						}
						// Field Name= ServerId, Type= String, IsSimpleType= True, IsEnumeratedType= False
						EncodeString(obj.ServerId, stream);
						// Field Name= ServiceLevel, Type= Byte, IsSimpleType= True, IsEnumeratedType= False
						EncodeByte(obj.ServiceLevel, stream);
						// Field Name= ServerState, Type= ServerState, IsSimpleType= False, IsEnumeratedType= True
						EncodeInt32((int)obj.ServerState, stream);
				}

				public static Opc.Types.RedundantServerDataType DecodeRedundantServerDataType(System.IO.Stream stream)
				{
						Opc.Types.RedundantServerDataType new_obj = new Opc.Types.RedundantServerDataType();
						// Field Name= ServerId, Type= String, IsSimpleType= True, IsEnumeratedType= False
						new_obj.ServerId = DecodeString(stream);
						// Field Name= ServiceLevel, Type= Byte, IsSimpleType= True, IsEnumeratedType= False
						new_obj.ServiceLevel = DecodeByte(stream);
						// Field Name= ServerState, Type= ServerState, IsSimpleType= False, IsEnumeratedType= True
						new_obj.ServerState = (Opc.Types.ServerState)DecodeInt32(stream);
						return new_obj;
				}

				/// <summary>
				/// Field order must match DecodeReferenceTypeAttributes exactly, because there are
				/// no field separators on the wire.
				/// </summary>
				public static void EncodeReferenceTypeAttributes(Opc.Types.ReferenceTypeAttributes obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.ReferenceTypeAttributes();
						}
						// Field Name= SpecifiedAttributes, Type= NodeAttributesMask, IsSimpleType= False, IsEnumeratedType= True
						EncodeInt32((int)obj.SpecifiedAttributes, stream);
						// Field Name= DisplayName, Type= LocalizedText, IsSimpleType= False, IsEnumeratedType= False
						EncodeLocalizedText(obj.DisplayName, stream);
						// Field Name= Description, Type= LocalizedText, IsSimpleType= False, IsEnumeratedType= False
						EncodeLocalizedText(obj.Description, stream);
						// Field Name= WriteMask, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.WriteMask, stream);
						// Field Name= UserWriteMask, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.UserWriteMask, stream);
						// Field Name= IsAbstract, Type= Boolean, IsSimpleType= True, IsEnumeratedType= False
						EncodeBoolean(obj.IsAbstract, stream);
						// Field Name= Symmetric, Type= Boolean, IsSimpleType= True, IsEnumeratedType= False
						EncodeBoolean(obj.Symmetric, stream);
						// Field Name= InverseName, Type= LocalizedText, IsSimpleType= False, IsEnumeratedType= False
						EncodeLocalizedText(obj.InverseName, stream);
				}

				public static Opc.Types.ReferenceTypeAttributes DecodeReferenceTypeAttributes(System.IO.Stream stream)
				{
						Opc.Types.ReferenceTypeAttributes new_obj = new Opc.Types.ReferenceTypeAttributes();
						// Field Name= SpecifiedAttributes, Type= NodeAttributesMask, IsSimpleType= False, IsEnumeratedType= True
						new_obj.SpecifiedAttributes = (Opc.Types.NodeAttributesMask)DecodeInt32(stream);
						// Field Name= DisplayName, Type= LocalizedText, IsSimpleType= False, IsEnumeratedType= False
						new_obj.DisplayName = DecodeLocalizedText(stream);
						// Field Name= Description, Type= LocalizedText, IsSimpleType= False, IsEnumeratedType= False
						new_obj.Description = DecodeLocalizedText(stream);
						// Field Name= WriteMask, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.WriteMask = DecodeUInt32(stream);
						// Field Name= UserWriteMask, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.UserWriteMask = DecodeUInt32(stream);
						// Field Name= IsAbstract, Type= Boolean, IsSimpleType= True, IsEnumeratedType= False
						new_obj.IsAbstract = DecodeBoolean(stream);
						// Field Name= Symmetric, Type= Boolean, IsSimpleType= True, IsEnumeratedType= False
						new_obj.Symmetric = DecodeBoolean(stream);
						// Field Name= InverseName, Type= LocalizedText, IsSimpleType= False, IsEnumeratedType= False
						new_obj.InverseName = DecodeLocalizedText(stream);
						return new_obj;
				}

				/// <summary>
				/// Layout is the common node fields, then the References list, then the
				/// reference-type fields. The decoder reads the list between UserWriteMask and
				/// IsAbstract, so both sides must keep it there.
				/// </summary>
				public static void EncodeReferenceTypeNode(Opc.Types.ReferenceTypeNode obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.ReferenceTypeNode();
						}
						// Field Name= NodeId, Type= NodeId, IsSimpleType= False, IsEnumeratedType= False
						EncodeNodeId(obj.NodeId, stream);
						// Field Name= NodeClass, Type= NodeClass, IsSimpleType= False, IsEnumeratedType= True
						EncodeInt32((int)obj.NodeClass, stream);
						// Field Name= BrowseName, Type= QualifiedName, IsSimpleType= False, IsEnumeratedType= False
						EncodeQualifiedName(obj.BrowseName, stream);
						// Field Name= DisplayName, Type= LocalizedText, IsSimpleType= False, IsEnumeratedType= False
						EncodeLocalizedText(obj.DisplayName, stream);
						// Field Name= Description, Type= LocalizedText, IsSimpleType= False, IsEnumeratedType= False
						EncodeLocalizedText(obj.Description, stream);
						// Field Name= WriteMask, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.WriteMask, stream);
						// Field Name= UserWriteMask, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.UserWriteMask, stream);
						// Field Name= References, Type= ReferenceNode, IsSimpleType= False, IsEnumeratedType= False
						if (obj.References == null)
						{
								EncodeInt32(-1, stream);
						}
						else
						{
								// References is a list rather than an array, so its Count is
								// written as the element count. The wire layout is the same as for
								// the array fields.
								EncodeInt32(obj.References.Count, stream);
								for (int fld = 0; fld < obj.References.Count; fld++)
								{
										EncodeReferenceNode(obj.References[fld], stream);
								}
						}
						// Field Name= IsAbstract, Type= Boolean, IsSimpleType= True, IsEnumeratedType= False
						EncodeBoolean(obj.IsAbstract, stream);
						// Field Name= Symmetric, Type= Boolean, IsSimpleType= True, IsEnumeratedType= False
						EncodeBoolean(obj.Symmetric, stream);
						// Field Name= InverseName, Type= LocalizedText, IsSimpleType= False, IsEnumeratedType= False
						EncodeLocalizedText(obj.InverseName, stream);
				}

				public static Opc.Types.ReferenceTypeNode DecodeReferenceTypeNode(System.IO.Stream stream)
				{
						Opc.Types.ReferenceTypeNode new_obj = new Opc.Types.ReferenceTypeNode();
						// Field Name= NodeId, Type= NodeId, IsSimpleType= False, IsEnumeratedType= False
						new_obj.NodeId = DecodeNodeId(stream);
						// Field Name= NodeClass, Type= NodeClass, IsSimpleType= False, IsEnumeratedType= True
						new_obj.NodeClass = (Opc.Types.NodeClass)DecodeInt32(stream);
						// Field Name= BrowseName, Type= QualifiedName, IsSimpleType= False, IsEnumeratedType= False
						new_obj.BrowseName = DecodeQualifiedName(stream);
						// Field Name= DisplayName, Type= LocalizedText, IsSimpleType= False, IsEnumeratedType= False
						new_obj.DisplayName = DecodeLocalizedText(stream);
						// Field Name= Description, Type= LocalizedText, IsSimpleType= False, IsEnumeratedType= False
						new_obj.Description = DecodeLocalizedText(stream);
						// Field Name= WriteMask, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.WriteMask = DecodeUInt32(stream);
						// Field Name= UserWriteMask, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.UserWriteMask = DecodeUInt32(stream);
						// Field Name= References, Type= ReferenceNode, IsSimpleType= False, IsEnumeratedType= False
						int lenfld = DecodeInt32(stream);
						if (lenfld > -1)
						{
								// The decoded array is copied into a new List so that the property
								// keeps its list type. The -1 marker still leaves the property as
								// the constructor set it.
								new_obj.References = new List<Opc.Types.ReferenceNode>(DecodeArray<Opc.Types.ReferenceNode>(lenfld, stream, DecodeReferenceNode));
						}
						// Field Name= IsAbstract, Type= Boolean, IsSimpleType= True, IsEnumeratedType= False
						new_obj.IsAbstract = DecodeBoolean(stream);
						// Field Name= Symmetric, Type= Boolean, IsSimpleType= True, IsEnumeratedType= False
						new_obj.Symmetric = DecodeBoolean(stream);
						// Field Name= InverseName, Type= LocalizedText, IsSimpleType= False, IsEnumeratedType= False
						new_obj.InverseName = DecodeLocalizedText(stream);
						return new_obj;
				}

				/// <summary>
				/// Two variable-length arrays (ServerNames and DiscoveryUrls) are interleaved with
				/// scalar fields. Each one carries its own count or -1, so the fields after it are
				/// found only by decoding it fully.
				/// </summary>
				public static void EncodeRegisteredServer(Opc.Types.RegisteredServer obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.RegisteredServer();
						}
						// Field Name= ServerUri, Type= String, IsSimpleType= True, IsEnumeratedType= False
						EncodeString(obj.ServerUri, stream);
						// Field Name= ProductUri, Type= String, IsSimpleType= True, IsEnumeratedType= False
						EncodeString(obj.ProductUri, stream);
						// Field Name= ServerNames, Type= LocalizedText, IsSimpleType= False, IsEnumeratedType= False
						if (obj.ServerNames == null)
						{
								EncodeInt32(-1, stream);
						}
						else
						{
								EncodeInt32(obj.ServerNames.Length, stream);
								for (int fld = 0; fld < obj.ServerNames.Length; fld++)
								{
										EncodeLocalizedText(obj.ServerNames[fld], stream);
								}
						}
						// Field Name= ServerType, Type= ApplicationType, IsSimpleType= False, IsEnumeratedType= True
						EncodeInt32((int)obj.ServerType, stream);
						// Field Name= GatewayServerUri, Type= String, IsSimpleType= True, IsEnumeratedType= False
						EncodeString(obj.GatewayServerUri, stream);
						// Field Name= DiscoveryUrls, Type= String, IsSimpleType= True, IsEnumeratedType= False
						if (obj.DiscoveryUrls == null)
						{
								EncodeInt32(-1, stream);
						}
						else
						{
								EncodeInt32(obj.DiscoveryUrls.Length, stream);
								// A null entry inside a non-null array is passed to EncodeString
								// as it is, and how it is written depends on that encoder.
								for (int fld = 0; fld < obj.DiscoveryUrls.Length; fld++)
								{
										EncodeString(obj.DiscoveryUrls[fld], stream);
								}
						}
						// Field Name= SemaphoreFilePath, Type= String, IsSimpleType= True, IsEnumeratedType= False
						EncodeString(obj.SemaphoreFilePath, stream);
						// Field Name= IsOnline, Type= Boolean, IsSimpleType= True, IsEnumeratedType= False
						EncodeBoolean(obj.IsOnline, stream);
				}

				public static Opc.Types.RegisteredServer DecodeRegisteredServer(System.IO.Stream stream)
				{
						Opc.Types.RegisteredServer new_obj = new Opc.Types.RegisteredServer();
						// Field Name= ServerUri, Type= String, IsSimpleType= True, IsEnumeratedType= False
						new_obj.ServerUri = DecodeString(stream);
						// Field Name= ProductUri, Type= String, IsSimpleType= True, IsEnumeratedType= False
						new_obj.ProductUri = DecodeString(stream);
						// Field Name= ServerNames, Type= LocalizedText, IsSimpleType= False, IsEnumeratedType= False
						int lenfld = DecodeInt32(stream);
						// A -1 here leaves ServerNames as the constructor set it. ServerType is
						// read directly after, with no element bytes in between.
						if (lenfld > -1)
						{
								new_obj.ServerNames = DecodeArray<Opc.Types.LocalizedText>(lenfld, stream, DecodeLocalizedText);
						}
						// Field Name= ServerType, Type= ApplicationType, IsSimpleType= False, IsEnumeratedType= True
						new_obj.ServerType = (Opc.Types.ApplicationType)DecodeInt32(stream);
						// Field Name= GatewayServerUri, Type= String, IsSimpleType= True, IsEnumeratedType= False
						new_obj.GatewayServerUri = DecodeString(stream);
						// Field Name= DiscoveryUrls, Type= String, IsSimpleType= True, IsEnumeratedType= False
						int lenfld0 = DecodeInt32(stream);
						if (lenfld0 > -1)
						{
								new_obj.DiscoveryUrls = DecodeArray<string>(lenfld0, stream, DecodeString);
						}
						// Field Name= SemaphoreFilePath, Type= String, IsSimpleType= True, IsEnumeratedType= False
						new_obj.SemaphoreFilePath = DecodeString(stream);
						// Field Name= IsOnline, Type= Boolean, IsSimpleType= True, IsEnumeratedType= False
						new_obj.IsOnline = DecodeBoolean(stream);
						return new_obj;
				}

				/// <summary>
				/// Writes the request header and then the node ids, using the -1 marker when the
				/// array is null.
				/// </summary>
				public static void EncodeRegisterNodesRequest(Opc.Types.RegisterNodesRequest obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.RegisterNodesRequest();
						}
						// Field Name= RequestHeader, Type= RequestHeader, IsSimpleType= False, IsEnumeratedType= False
						EncodeRequestHeader(obj.RequestHeader, stream);
						// Field Name= NodesToRegister, Type= NodeId, IsSimpleType= False, IsEnumeratedType= False
						if (obj.NodesToRegister == null)
						{
								EncodeInt32(-1, stream);
						}
						else
						{
								EncodeInt32(obj.NodesToRegister.Length, stream);
								for (int fld = 0; fld < obj.NodesToRegister.Length; fld++)
								{
										EncodeNodeId(obj.NodesToRegister[fld], stream);
								}
						}
				}

				public static Opc.Types.RegisterNodesRequest DecodeRegisterNodesRequest(System.IO.Stream stream)
				{
						Opc.Types.RegisterNodesRequest new_obj = new Opc.Types.RegisterNodesRequest();
						// Field Name= RequestHeader, Type= RequestHeader, IsSimpleType= False, IsEnumeratedType= False
						new_obj.RequestHeader = DecodeRequestHeader(stream);
						// Field Name= NodesToRegister, Type= NodeId, IsSimpleType= False, IsEnumeratedType= False
						int lenfld = DecodeInt32(stream);
						if (lenfld > -1)
						{
								new_obj.NodesToRegister = DecodeArray<Opc.Types.NodeId>(lenfld, stream, DecodeNodeId);
						}

						return new_obj;
				}

				/// <summary>
				/// Writes the same way as the request. The registered ids come back as a counted
				/// array, or as -1 when there are none.
				/// </summary>
				public static void EncodeRegisterNodesResponse(Opc.Types.RegisterNodesResponse obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.RegisterNodesResponse();
						}
						// Field Name= ResponseHeader, Type= ResponseHeader, IsSimpleType= False, IsEnumeratedType= False
						EncodeResponseHeader(obj.ResponseHeader, stream);
						// Field Name= RegisteredNodeIds, Type= NodeId, IsSimpleType= False, IsEnumeratedType= False
						if (obj.RegisteredNodeIds == null)
						{
								EncodeInt32(-1, stream);
						}
						else
						{
								EncodeInt32(obj.RegisteredNodeIds.Length, stream);
								for (int fld = 0; fld < obj.RegisteredNodeIds.Length; fld++)
								{
										EncodeNodeId(obj.RegisteredNodeIds[fld], stream);
								}
						}
				}

				public static Opc.Types.RegisterNodesResponse DecodeRegisterNodesResponse(System.IO.Stream stream)
				{
						Opc.Types.RegisterNodesResponse new_obj = new Opc.Types.RegisterNodesResponse();
						// Field Name= ResponseHeader, Type= ResponseHeader, IsSimpleType= False, IsEnumeratedType= False
						new_obj.ResponseHeader = DecodeResponseHeader(stream);
						// Field Name= RegisteredNodeIds, Type= NodeId, IsSimpleType= False, IsEnumeratedType= False
						int lenfld = DecodeInt32(stream);
						if (lenfld > -1)
						{
								new_obj.RegisteredNodeIds = DecodeArray<Opc.Types.NodeId>(lenfld, stream, DecodeNodeId);
						}

						return new_obj;
				}

				/// <summary>
				/// The nested RegisteredServer is written inline through its own encoder. A null
				/// Server is therefore written as a default instance by that encoder's null rule.
				/// </summary>
				public static void EncodeRegisterServerRequest(Opc.Types.RegisterServerRequest obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.RegisterServerRequest();
						}
						// Field Name= RequestHeader, Type= RequestHeader, IsSimpleType= False, IsEnumeratedType= False
						EncodeRequestHeader(obj.RequestHeader, stream);
						// Field Name= Server, Type= RegisteredServer, IsSimpleType= False, IsEnumeratedType= False
						EncodeRegisteredServer(obj.Server, stream);
				}

				/// <summary>
				/// The nested server is decoded inline, so its own field order must also stay in
				/// step with EncodeRegisteredServer.
				/// </summary>
				public static Opc.Types.RegisterServerRequest DecodeRegisterServerRequest(System.IO.Stream stream)
				{
						Opc.Types.RegisterServerRequest new_obj = new Opc.Types.RegisterServerRequest();
						// Field Name= RequestHeader, Type= RequestHeader, IsSimpleType= False, IsEnumeratedType= False
						new_obj.RequestHeader = DecodeRequestHeader(stream);
						// Field Name= Server, Type= RegisteredServer, IsSimpleType= False, IsEnumeratedType= False
						new_obj.Server = DecodeRegisteredServer(stream);
						return new_obj;
				}

				/// <summary>
				/// Only the header is written. The response carries no body fields.
				/// </summary>
				public static void EncodeRegisterServerResponse(Opc.Types.RegisterServerResponse obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.RegisterServerResponse();
						}
						// Field Name= ResponseHeader, Type= ResponseHeader, IsSimpleType= False, IsEnumeratedType= False
						EncodeResponseHeader(obj.ResponseHeader, stream);
				}

				public static Opc.Types.RegisterServerResponse DecodeRegisterServerResponse(System.IO.Stream stream)
				{
						Opc.Types.RegisterServerResponse new_obj = new Opc.Types.RegisterServerResponse();
						// Field Name= ResponseHeader, Type= ResponseHeader, IsSimpleType= False, IsEnumeratedType= False
						new_obj.ResponseHeader = DecodeResponseHeader(stream);
						return new_obj;
				}

				/// <summary>
				/// SubscriptionId comes before RetransmitSequenceNumber. Both are UInt32, so
				/// swapping them would still decode without error but give wrong values.
				/// </summary>
				public static void EncodeRepublishRequest(Opc.Types.RepublishRequest obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.RepublishRequest();
						}
						// Field Name= RequestHeader, Type= RequestHeader, IsSimpleType= False, IsEnumeratedType= False
						EncodeRequestHeader(obj.RequestHeader, stream);
						// Field Name= SubscriptionId, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.SubscriptionId, stream);
						// Field Name= RetransmitSequenceNumber, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.RetransmitSequenceNumber, stream);
				}

				public static Opc.Types.RepublishRequest DecodeRepublishRequest(System.IO.Stream stream)
				{
						Opc.Types.RepublishRequest new_obj = new Opc.Types.RepublishRequest();
						// Field Name= RequestHeader, Type= RequestHeader, IsSimpleType= False, IsEnumeratedType= False
						new_obj.RequestHeader = DecodeRequestHeader(stream);
						// Field Name= SubscriptionId, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.SubscriptionId = DecodeUInt32(stream);
						// Field Name= RetransmitSequenceNumber, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.RetransmitSequenceNumber = DecodeUInt32(stream);
						return new_obj;
				}

				/// <summary>
				/// The notification message is written inline after the header, with no length
				/// prefix. Its own encoder decides how far it extends.
				/// </summary>
				public static void EncodeRepublishResponse(Opc.Types.RepublishResponse obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.RepublishResponse();
						}
						// Field Name= ResponseHeader, Type= ResponseHeader, IsSimpleType= False, IsEnumeratedType= False
						EncodeResponseHeader(obj.ResponseHeader, stream);
						// Field Name= NotificationMessage, Type= NotificationMessage, IsSimpleType= False, IsEnumeratedType= False
						EncodeNotificationMessage(obj.NotificationMessage, stream);
				}

				public static Opc.Types.RepublishResponse DecodeRepublishResponse(System.IO.Stream stream)
				{
						Opc.Types.RepublishResponse new_obj = new Opc.Types.RepublishResponse();
						// Field Name= ResponseHeader, Type= ResponseHeader, IsSimpleType= False, IsEnumeratedType= False
						new_obj.ResponseHeader = DecodeResponseHeader(stream);
						// Field Name= NotificationMessage, Type= NotificationMessage, IsSimpleType= False, IsEnumeratedType= False
						new_obj.NotificationMessage = DecodeNotificationMessage(stream);
						return new_obj;
				}

				/// <summary>
				/// One Double followed by three UInt32 counters, in a fixed order shared with the
				/// decoder.
				/// </summary>
				public static void EncodeSamplingIntervalDiagnosticsDataType(Opc.Types.SamplingIntervalDiagnosticsDataType obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.SamplingIntervalDiagnosticsDataType();
						}
						// Field Name= SamplingInterval, Type= Double, IsSimpleType= True, IsEnumeratedType= False
						EncodeDouble(obj.SamplingInterval, stream);
						// Field Name= MonitoredItemCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.MonitoredItemCount, stream);
						// Field Name= MaxMonitoredItemCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.MaxMonitoredItemCount, stream);
						// Field Name= DisabledMonitoredItemCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.DisabledMonitoredItemCount, stream);
				}

				public static Opc.Types.SamplingIntervalDiagnosticsDataType DecodeSamplingIntervalDiagnosticsDataType(System.IO.Stream stream)
				{
						Opc.Types.SamplingIntervalDiagnosticsDataType new_obj = new Opc.Types.SamplingIntervalDiagnosticsDataType();
						// Field Name= SamplingInterval, Type= Double, IsSimpleType= True, IsEnumeratedType= False
						new_obj.SamplingInterval = DecodeDouble(stream);
						// Field Name= MonitoredItemCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.MonitoredItemCount = DecodeUInt32(stream);
						// Field Name= MaxMonitoredItemCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.MaxMonitoredItemCount = DecodeUInt32(stream);
						// Field Name= DisabledMonitoredItemCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.DisabledMonitoredItemCount = DecodeUInt32(stream);
						return new_obj;
				}

				/// <summary>
				/// Two node ids in sequence. Affected must come first, since both have the same
				/// type and a swap would not be detected.
				/// </summary>
				public static void EncodeSemanticChangeStructureDataType(Opc.Types.SemanticChangeStructureDataType obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.SemanticChangeStructureDataType();
						}
						// Field Name= Affected, Type= NodeId, IsSimpleType= False, IsEnumeratedType= False
						EncodeNodeId(obj.Affected, stream);
						// Field Name= AffectedType, Type= NodeId, IsSimpleType= False, IsEnumeratedType= False
						EncodeNodeId(obj.AffectedType, stream);
				}

				public static Opc.Types.SemanticChangeStructureDataType DecodeSemanticChangeStructureDataType(System.IO.Stream stream)
				{
						Opc.Types.SemanticChangeStructureDataType new_obj = new Opc.Types.SemanticChangeStructureDataType();
						// Field Name= Affected, Type= NodeId, IsSimpleType= False, IsEnumeratedType= False
						new_obj.Affected = DecodeNodeId(stream);
						// Field Name= AffectedType, Type= NodeId, IsSimpleType= False, IsEnumeratedType= False
						new_obj.AffectedType = DecodeNodeId(stream);
						return new_obj;
				}

				/// <summary>
				/// Twelve UInt32 counters in a fixed order. They all have the same type, so a
				/// misordering on either side decodes silently into the wrong counters.
				/// </summary>
				public static void EncodeServerDiagnosticsSummaryDataType(Opc.Types.ServerDiagnosticsSummaryDataType obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.ServerDiagnosticsSummaryDataType();
						}
						// Field Name= ServerViewCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.ServerViewCount, stream);
						// Field Name= CurrentSessionCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.CurrentSessionCount, stream);
						// Field Name= CumulatedSessionCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.CumulatedSessionCount, stream);
						// Field Name= SecurityRejectedSessionCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.SecurityRejectedSessionCount, stream);
						// Field Name= RejectedSessionCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.RejectedSessionCount, stream);
						// Field Name= SessionTimeoutCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.SessionTimeoutCount, stream);
						// Field Name= SessionAbortCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.SessionAbortCount, stream);
						// Field Name= CurrentSubscriptionCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.CurrentSubscriptionCount, stream);
						// Field Name= CumulatedSubscriptionCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.CumulatedSubscriptionCount, stream);
						// Field Name= PublishingIntervalCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.PublishingIntervalCount, stream);
						// Field Name= SecurityRejectedRequestsCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.SecurityRejectedRequestsCount, stream);
						// Field Name= RejectedRequestsCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.RejectedRequestsCount, stream);
				}

				/// <summary>
				/// The counters are read in the same order they are written above. Keep the two
				/// lists in step when adding or removing a counter.
				/// </summary>
				public static Opc.Types.ServerDiagnosticsSummaryDataType DecodeServerDiagnosticsSummaryDataType(System.IO.Stream stream)
				{
						Opc.Types.ServerDiagnosticsSummaryDataType new_obj = new Opc.Types.ServerDiagnosticsSummaryDataType();
						// Field Name= ServerViewCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.ServerViewCount = DecodeUInt32(stream);
						// Field Name= CurrentSessionCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.CurrentSessionCount = DecodeUInt32(stream);
						// Field Name= CumulatedSessionCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.CumulatedSessionCount = DecodeUInt32(stream);
						// Field Name= SecurityRejectedSessionCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.SecurityRejectedSessionCount = DecodeUInt32(stream);
						// Field Name= RejectedSessionCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.RejectedSessionCount = DecodeUInt32(stream);
						// Field Name= SessionTimeoutCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.SessionTimeoutCount = DecodeUInt32(stream);
						// Field Name= SessionAbortCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.SessionAbortCount = DecodeUInt32(stream);
						// Field Name= CurrentSubscriptionCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.CurrentSubscriptionCount = DecodeUInt32(stream);
						// Field Name= CumulatedSubscriptionCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.CumulatedSubscriptionCount = DecodeUInt32(stream);
						// Field Name= PublishingIntervalCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.PublishingIntervalCount = DecodeUInt32(stream);
						// Field Name= SecurityRejectedRequestsCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.SecurityRejectedRequestsCount = DecodeUInt32(stream);
						// Field Name= RejectedRequestsCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.RejectedRequestsCount = DecodeUInt32(stream);
						return new_obj;
				}

				/// <summary>
				/// Two DateTime fields come first, then State as Int32. BuildInfo follows inline
				/// through its own encoder.
				/// </summary>
				public static void EncodeServerStatusDataType(Opc.Types.ServerStatusDataType obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.ServerStatusDataType();
						}
						// Field Name= StartTime, Type= DateTime, IsSimpleType= True, IsEnumeratedType= False
						EncodeDateTime(obj.StartTime, stream);
						// Field Name= CurrentTime, Type= DateTime, IsSimpleType= True, IsEnumeratedType= False
						EncodeDateTime(obj.CurrentTime, stream);
						// Field Name= State, Type= ServerState, IsSimpleType= False, IsEnumeratedType= True
						EncodeInt32((int)obj.State, stream);
						// Field Name= BuildInfo, Type= BuildInfo, IsSimpleType= False, IsEnumeratedType= False
						EncodeBuildInfo(obj.BuildInfo, stream);
						// Field Name= SecondsTillShutdown, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.SecondsTillShutdown, stream);
						// Field Name= ShutdownReason, Type= LocalizedText, IsSimpleType= False, IsEnumeratedType= False
						EncodeLocalizedText(obj.ShutdownReason, stream);
				}

				public static Opc.Types.ServerStatusDataType DecodeServerStatusDataType(System.IO.Stream stream)
				{
						Opc.Types.ServerStatusDataType new_obj = new Opc.Types.ServerStatusDataType();
						// Field Name= StartTime, Type= DateTime, IsSimpleType= True, IsEnumeratedType= False
						new_obj.StartTime = DecodeDateTime(stream);
						// Field Name= CurrentTime, Type= DateTime, IsSimpleType= True, IsEnumeratedType= False
						new_obj.CurrentTime = DecodeDateTime(stream);
						// Field Name= State, Type= ServerState, IsSimpleType= False, IsEnumeratedType= True
						new_obj.State = (Opc.Types.ServerState)DecodeInt32(stream);
						// Field Name= BuildInfo, Type= BuildInfo, IsSimpleType= False, IsEnumeratedType= False
						new_obj.BuildInfo = DecodeBuildInfo(stream);
						// Field Name= SecondsTillShutdown, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.SecondsTillShutdown = DecodeUInt32(stream);
						// Field Name= ShutdownReason, Type= LocalizedText, IsSimpleType= False, IsEnumeratedType= False
						new_obj.ShutdownReason = DecodeLocalizedText(stream);
						return new_obj;
				}

				/// <summary>
				/// A counter pair of TotalCount then ErrorCount. It is embedded many times inside
				/// the session diagnostics record.
				/// </summary>
				public static void EncodeServiceCounterDataType(Opc.Types.ServiceCounterDataType obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.ServiceCounterDataType();
						}
						// Field Name= TotalCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.TotalCount, stream);
						// Field Name= ErrorCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.ErrorCount, stream);
				}

				public static Opc.Types.ServiceCounterDataType DecodeServiceCounterDataType(System.IO.Stream stream)
				{
						Opc.Types.ServiceCounterDataType new_obj = new Opc.Types.ServiceCounterDataType();
						// Field Name= TotalCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.TotalCount = DecodeUInt32(stream);
						// Field Name= ErrorCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.ErrorCount = DecodeUInt32(stream);
						return new_obj;
				}

				/// <summary>
				/// A fault carries only the response header, laid out the same way as the other
				/// responses' headers.
				/// </summary>
				public static void EncodeServiceFault(Opc.Types.ServiceFault obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.ServiceFault();
						}
						// Field Name= ResponseHeader, Type= ResponseHeader, IsSimpleType= False, IsEnumeratedType= False
						EncodeResponseHeader(obj.ResponseHeader, stream);
				}

				public static Opc.Types.ServiceFault DecodeServiceFault(System.IO.Stream stream)
				{
						Opc.Types.ServiceFault new_obj = new Opc.Types.ServiceFault();
						// Field Name= ResponseHeader, Type= ResponseHeader, IsSimpleType= False, IsEnumeratedType= False
						new_obj.ResponseHeader = DecodeResponseHeader(stream);
						return new_obj;
				}

				/// <summary>
				/// After the fixed fields and the LocaleIds array come many ServiceCounterDataType
				/// pairs in a fixed order. UnauthorizedRequestCount is a single UInt32 placed
				/// between TotalRequestCount and ReadCount, and that placement must match the
				/// decoder.
				/// </summary>
				public static void EncodeSessionDiagnosticsDataType(Opc.Types.SessionDiagnosticsDataType obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.SessionDiagnosticsDataType();
						}
						// Field Name= SessionId, Type= NodeId, IsSimpleType= False, IsEnumeratedType= False
						EncodeNodeId(obj.SessionId, stream);
						// Field Name= SessionName, Type= String, IsSimpleType= True, IsEnumeratedType= False
						EncodeString(obj.SessionName, stream);
						// Field Name= ClientDescription, Type= ApplicationDescription, IsSimpleType= False, IsEnumeratedType= False
						EncodeApplicationDescription(obj.ClientDescription, stream);
						// Field Name= ServerUri, Type= String, IsSimpleType= True, IsEnumeratedType= False
						EncodeString(obj.ServerUri, stream);
						// Field Name= EndpointUrl, Type= String, IsSimpleType= True, IsEnumeratedType= False
						EncodeString(obj.EndpointUrl, stream);
						// Field Name= LocaleIds, Type= String, IsSimpleType= True, IsEnumeratedType= False
						if (obj.LocaleIds == null)
						{
								EncodeInt32(-1, stream);
						}
						else
						{
								EncodeInt32(obj.LocaleIds.Length, stream);
								for (int fld = 0; fld < obj.LocaleIds.Length; fld++)
								{
										EncodeString(obj.LocaleIds[fld], stream);
								}
						}
						// Field Name= ActualSessionTimeout, Type= Double, IsSimpleType= True, IsEnumeratedType= False
						EncodeDouble(obj.ActualSessionTimeout, stream);
						// Field Name= MaxResponseMessageSize, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.MaxResponseMessageSize, stream);
						// Field Name= ClientConnectionTime, Type= DateTime, IsSimpleType= True, IsEnumeratedType= False
						EncodeDateTime(obj.ClientConnectionTime, stream);
						// Field Name= ClientLastContactTime, Type= DateTime, IsSimpleType= True, IsEnumeratedType= False
						EncodeDateTime(obj.ClientLastContactTime, stream);
						// Field Name= CurrentSubscriptionsCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.CurrentSubscriptionsCount, stream);
						// Field Name= CurrentMonitoredItemsCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.CurrentMonitoredItemsCount, stream);
						// Field Name= CurrentPublishRequestsInQueue, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.CurrentPublishRequestsInQueue, stream);
						// Field Name= TotalRequestCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.TotalRequestCount, stream);
						// Field Name= UnauthorizedRequestCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.UnauthorizedRequestCount, stream);
						// Field Name= ReadCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.ReadCount, stream);
						// Field Name= HistoryReadCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.HistoryReadCount, stream);
						// Field Name= WriteCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.WriteCount, stream);
						// Field Name= HistoryUpdateCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.HistoryUpdateCount, stream);
						// Field Name= CallCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.CallCount, stream);
						// Field Name= CreateMonitoredItemsCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.CreateMonitoredItemsCount, stream);
						// Field Name= ModifyMonitoredItemsCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.ModifyMonitoredItemsCount, stream);
						// Field Name= SetMonitoringModeCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.SetMonitoringModeCount, stream);
						// Field Name= SetTriggeringCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.SetTriggeringCount, stream);
						// Field Name= DeleteMonitoredItemsCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.DeleteMonitoredItemsCount, stream);
						// Field Name= CreateSubscriptionCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.CreateSubscriptionCount, stream);
						// Field Name= ModifySubscriptionCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.ModifySubscriptionCount, stream);
						// Field Name= SetPublishingModeCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.SetPublishingModeCount, stream);
						// Field Name= PublishCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.PublishCount, stream);
						// Field Name= RepublishCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.RepublishCount, stream);
						// Field Name= TransferSubscriptionsCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.TransferSubscriptionsCount, stream);
						// Field Name= DeleteSubscriptionsCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.DeleteSubscriptionsCount, stream);
						// Field Name= AddNodesCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.AddNodesCount, stream);
						// Field Name= AddReferencesCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.AddReferencesCount, stream);
						// Field Name= DeleteNodesCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.DeleteNodesCount, stream);
						// Field Name= DeleteReferencesCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.DeleteReferencesCount, stream);
						// Field Name= BrowseCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.BrowseCount, stream);
						// Field Name= BrowseNextCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.BrowseNextCount, stream);
						// Field Name= TranslateBrowsePathsToNodeIdsCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.TranslateBrowsePathsToNodeIdsCount, stream);
						// Field Name= QueryFirstCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.QueryFirstCount, stream);
						// Field Name= QueryNextCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.QueryNextCount, stream);
						// Field Name= RegisterNodesCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.RegisterNodesCount, stream);
						// Field Name= UnregisterNodesCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						EncodeServiceCounterDataType(obj.UnregisterNodesCount, stream);
				}

				/// <summary>
				/// The mirror of EncodeSessionDiagnosticsDataType. It relies on the same counter
				/// order and on the single UInt32 after TotalRequestCount.
				/// </summary>
				public static Opc.Types.SessionDiagnosticsDataType DecodeSessionDiagnosticsDataType(System.IO.Stream stream)
				{
						Opc.Types.SessionDiagnosticsDataType new_obj = new Opc.Types.SessionDiagnosticsDataType();
						// Field Name= SessionId, Type= NodeId, IsSimpleType= False, IsEnumeratedType= False
						new_obj.SessionId = DecodeNodeId(stream);
						// Field Name= SessionName, Type= String, IsSimpleType= True, IsEnumeratedType= False
						new_obj.SessionName = DecodeString(stream);
						// Field Name= ClientDescription, Type= ApplicationDescription, IsSimpleType= False, IsEnumeratedType= False
						new_obj.ClientDescription = DecodeApplicationDescription(stream);
						// Field Name= ServerUri, Type= String, IsSimpleType= True, IsEnumeratedType= False
						new_obj.ServerUri = DecodeString(stream);
						// Field Name= EndpointUrl, Type= String, IsSimpleType= True, IsEnumeratedType= False
						new_obj.EndpointUrl = DecodeString(stream);
						// Field Name= LocaleIds, Type= String, IsSimpleType= True, IsEnumeratedType= False
						int lenfld = DecodeInt32(stream);
						// -1 leaves LocaleIds as the constructor set it. Any other count starts
						// the string array.
						if (lenfld > -1)
						{
								new_obj.LocaleIds = DecodeArray<string>(lenfld, stream, DecodeString);
						}
						// Field Name= ActualSessionTimeout, Type= Double, IsSimpleType= True, IsEnumeratedType= False
						new_obj.ActualSessionTimeout = DecodeDouble(stream);
						// Field Name= MaxResponseMessageSize, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.MaxResponseMessageSize = DecodeUInt32(stream);
						// Field Name= ClientConnectionTime, Type= DateTime, IsSimpleType= True, IsEnumeratedType= False
						new_obj.ClientConnectionTime = DecodeDateTime(stream);
						// Field Name= ClientLastContactTime, Type= DateTime, IsSimpleType= True, IsEnumeratedType= False
						new_obj.ClientLastContactTime = DecodeDateTime(stream);
						// Field Name= CurrentSubscriptionsCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.CurrentSubscriptionsCount = DecodeUInt32(stream);
						// Field Name= CurrentMonitoredItemsCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.CurrentMonitoredItemsCount = DecodeUInt32(stream);
						// Field Name= CurrentPublishRequestsInQueue, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.CurrentPublishRequestsInQueue = DecodeUInt32(stream);
						// Field Name= TotalRequestCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.TotalRequestCount = DecodeServiceCounterDataType(stream);
						// Field Name= UnauthorizedRequestCount, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.UnauthorizedRequestCount = DecodeUInt32(stream);
						// Field Name= ReadCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.ReadCount = DecodeServiceCounterDataType(stream);
						// Field Name= HistoryReadCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.HistoryReadCount = DecodeServiceCounterDataType(stream);
						// Field Name= WriteCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.WriteCount = DecodeServiceCounterDataType(stream);
						// Field Name= HistoryUpdateCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.HistoryUpdateCount = DecodeServiceCounterDataType(stream);
						// Field Name= CallCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.CallCount = DecodeServiceCounterDataType(stream);
						// Field Name= CreateMonitoredItemsCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.CreateMonitoredItemsCount = DecodeServiceCounterDataType(stream);
						// Field Name= ModifyMonitoredItemsCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.ModifyMonitoredItemsCount = DecodeServiceCounterDataType(stream);
						// Field Name= SetMonitoringModeCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.SetMonitoringModeCount = DecodeServiceCounterDataType(stream);
						// Field Name= SetTriggeringCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.SetTriggeringCount = DecodeServiceCounterDataType(stream);
						// Field Name= DeleteMonitoredItemsCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.DeleteMonitoredItemsCount = DecodeServiceCounterDataType(stream);
						// Field Name= CreateSubscriptionCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.CreateSubscriptionCount = DecodeServiceCounterDataType(stream);
						// Field Name= ModifySubscriptionCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.ModifySubscriptionCount = DecodeServiceCounterDataType(stream);
						// Field Name= SetPublishingModeCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.SetPublishingModeCount = DecodeServiceCounterDataType(stream);
						// Field Name= PublishCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.PublishCount = DecodeServiceCounterDataType(stream);
						// Field Name= RepublishCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.RepublishCount = DecodeServiceCounterDataType(stream);
						// Field Name= TransferSubscriptionsCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.TransferSubscriptionsCount = DecodeServiceCounterDataType(stream);
						// Field Name= DeleteSubscriptionsCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.DeleteSubscriptionsCount = DecodeServiceCounterDataType(stream);
						// Field Name= AddNodesCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.AddNodesCount = DecodeServiceCounterDataType(stream);
						// Field Name= AddReferencesCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.AddReferencesCount = DecodeServiceCounterDataType(stream);
						// Field Name= DeleteNodesCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.DeleteNodesCount = DecodeServiceCounterDataType(stream);
						// Field Name= DeleteReferencesCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.DeleteReferencesCount = DecodeServiceCounterDataType(stream);
						// Field Name= BrowseCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.BrowseCount = DecodeServiceCounterDataType(stream);
						// Field Name= BrowseNextCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.BrowseNextCount = DecodeServiceCounterDataType(stream);
						// Field Name= TranslateBrowsePathsToNodeIdsCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.TranslateBrowsePathsToNodeIdsCount = DecodeServiceCounterDataType(stream);
						// Field Name= QueryFirstCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.QueryFirstCount = DecodeServiceCounterDataType(stream);
						// Field Name= QueryNextCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.QueryNextCount = DecodeServiceCounterDataType(stream);
						// Field Name= RegisterNodesCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.RegisterNodesCount = DecodeServiceCounterDataType(stream);
						// Field Name= UnregisterNodesCount, Type= ServiceCounterDataType, IsSimpleType= False, IsEnumeratedType= False
						new_obj.UnregisterNodesCount = DecodeServiceCounterDataType(stream);
						return new_obj;
				}

				/// <summary>
				/// ClientUserIdHistory is a counted string array between two strings.
				/// ClientCertificate comes last as a byte string.
				/// </summary>
				public static void EncodeSessionSecurityDiagnosticsDataType(Opc.Types.SessionSecurityDiagnosticsDataType obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.SessionSecurityDiagnosticsDataType();
						}
						// Field Name= SessionId, Type= NodeId, IsSimpleType= False, IsEnumeratedType= False
						EncodeNodeId(obj.SessionId, stream);
						// Field Name= ClientUserIdOfSession, Type= String, IsSimpleType= True, IsEnumeratedType= False
						EncodeString(obj.ClientUserIdOfSession, stream);
						// Field Name= ClientUserIdHistory, Type= String, IsSimpleType= True, IsEnumeratedType= False
						if (obj.ClientUserIdHistory == null)
						{
								EncodeInt32(-1, stream);
						}
						else
						{
								EncodeInt32(obj.ClientUserIdHistory.Length, stream);
								for (int fld = 0; fld < obj.ClientUserIdHistory.Length; fld++)
								{
										EncodeString(obj.ClientUserIdHistory[fld], stream);
								}
						}
						// Field Name= AuthenticationMechanism, Type= String, IsSimpleType= True, IsEnumeratedType= False
						EncodeString(obj.AuthenticationMechanism, stream);
						// Field Name= Encoding, Type= String, IsSimpleType= True, IsEnumeratedType= False
						EncodeString(obj.Encoding, stream);
						// Field Name= TransportProtocol, Type= String, IsSimpleType= True, IsEnumeratedType= False
						EncodeString(obj.TransportProtocol, stream);
						// Field Name= SecurityMode, Type= MessageSecurityMode, IsSimpleType= False, IsEnumeratedType= True
						EncodeInt32((int)obj.SecurityMode, stream);
						// Field Name= SecurityPolicyUri, Type= String, IsSimpleType= True, IsEnumeratedType= False
						EncodeString(obj.SecurityPolicyUri, stream);
						// Field Name= ClientCertificate, Type= ByteString, IsSimpleType= True, IsEnumeratedType= False
						EncodeByteString(obj.ClientCertificate, stream);
				}

				public static Opc.Types.SessionSecurityDiagnosticsDataType DecodeSessionSecurityDiagnosticsDataType(System.IO.Stream stream)
				{
						Opc.Types.SessionSecurityDiagnosticsDataType new_obj = new Opc.Types.SessionSecurityDiagnosticsDataType();
						// Field Name= SessionId, Type= NodeId, IsSimpleType= False, IsEnumeratedType= False
						new_obj.SessionId = DecodeNodeId(stream);
						// Field Name= ClientUserIdOfSession, Type= String, IsSimpleType= True, IsEnumeratedType= False
						new_obj.ClientUserIdOfSession = DecodeString(stream);
						// Field Name= ClientUserIdHistory, Type= String, IsSimpleType= True, IsEnumeratedType= False
						int lenfld = DecodeInt32(stream);
						// -1 keeps ClientUserIdHistory as constructed. The strings that follow are
						// read right after the array, or right after the count when it is null.
						if (lenfld > -1)
						{
								new_obj.ClientUserIdHistory = DecodeArray<string>(lenfld, stream, DecodeString);
						}
						// Field Name= AuthenticationMechanism, Type= String, IsSimpleType= True, IsEnumeratedType= False
						new_obj.AuthenticationMechanism = DecodeString(stream);
						// Field Name= Encoding, Type= String, IsSimpleType= True, IsEnumeratedType= False
						new_obj.Encoding = DecodeString(stream);
						// Field Name= TransportProtocol, Type= String, IsSimpleType= True, IsEnumeratedType= False
						new_obj.TransportProtocol = DecodeString(stream);
						// Field Name= SecurityMode, Type= MessageSecurityMode, IsSimpleType= False, IsEnumeratedType= True
						new_obj.SecurityMode = (Opc.Types.MessageSecurityMode)DecodeInt32(stream);
						// Field Name= SecurityPolicyUri, Type= String, IsSimpleType= True, IsEnumeratedType= False
						new_obj.SecurityPolicyUri = DecodeString(stream);
						// Field Name= ClientCertificate, Type= ByteString, IsSimpleType= True, IsEnumeratedType= False
						new_obj.ClientCertificate = DecodeByteString(stream);
						return new_obj;
				}

				/// <summary>
				/// SubscriptionId and MonitoringMode come before the id array. Ids are written as
				/// UInt32 under an Int32 count.
				/// </summary>
				public static void EncodeSetMonitoringModeRequest(Opc.Types.SetMonitoringModeRequest obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.SetMonitoringModeRequest();
						}
						// Field Name= RequestHeader, Type= RequestHeader, IsSimpleType= False, IsEnumeratedType= False
						EncodeRequestHeader(obj.RequestHeader, stream);
						// Field Name= SubscriptionId, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						EncodeUInt32(obj.SubscriptionId, stream);
						// Field Name= MonitoringMode, Type= MonitoringMode, IsSimpleType= False, IsEnumeratedType= True
						EncodeInt32((int)obj.MonitoringMode, stream);
						// Field Name= MonitoredItemIds, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						if (obj.MonitoredItemIds == null)
						{
								EncodeInt32(-1, stream);
						}
						else
						{
								EncodeInt32(obj.MonitoredItemIds.Length, stream);
								for (int fld = 0; fld < obj.MonitoredItemIds.Length; fld++)
								{
										EncodeUInt32(obj.MonitoredItemIds[fld], stream);
								}
						}
				}

				public static Opc.Types.SetMonitoringModeRequest DecodeSetMonitoringModeRequest(System.IO.Stream stream)
				{
						Opc.Types.SetMonitoringModeRequest new_obj = new Opc.Types.SetMonitoringModeRequest();
						// Field Name= RequestHeader, Type= RequestHeader, IsSimpleType= False, IsEnumeratedType= False
						new_obj.RequestHeader = DecodeRequestHeader(stream);
						// Field Name= SubscriptionId, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						new_obj.SubscriptionId = DecodeUInt32(stream);
						// Field Name= MonitoringMode, Type= MonitoringMode, IsSimpleType= False, IsEnumeratedType= True
						new_obj.MonitoringMode = (Opc.Types.MonitoringMode)DecodeInt32(stream);
						// Field Name= MonitoredItemIds, Type= UInt32, IsSimpleType= True, IsEnumeratedType= False
						int lenfld = DecodeInt32(stream);
						if (lenfld > -1)
						{
								// The ids are decoded as uint with the same length pre-check. On a
								// seekable stream this rejects counts that exceed the bytes left.
								new_obj.MonitoredItemIds = DecodeArray<uint>(lenfld, stream, DecodeUInt32);
						}

						return new_obj;
				}

				/// <summary>
				/// Results and DiagnosticInfos are independent counted arrays. Each is written as
				/// -1 when null.
				/// </summary>
				public static void EncodeSetMonitoringModeResponse(Opc.Types.SetMonitoringModeResponse obj, System.IO.Stream stream)
				{
						if (
								object.ReferenceEquals(obj, null)
						)
						{
								obj = new Opc.Types.SetMonitoringModeResponse();
						}
						// Field Name= ResponseHeader, Type= ResponseHeader, IsSimpleType= False, IsEnumeratedType= False
						EncodeResponseHeader(obj.ResponseHeader, stream);
						// Field Name= Results, Type= StatusCode, IsSimpleType= True, IsEnumeratedType= False
						if (obj.Results == null)
						{
								EncodeInt32(-1, stream);
						}
						else
						{
								EncodeInt32(obj.Results.Length, stream);
								for (int fld = 0; fld < obj.Results.Length; fld++)
								{
										// A StatusCode is written through the signed Int32 writer
										// by casting to uint and then to int. This keeps all 32
										// bits unchanged, so codes with the top bit set become
										// negative ints on the wire. Example: 0x80000000 is
										// written as int.MinValue. A decoder must reverse the same
										// casts to get the code back.
										EncodeInt32(
												(int)(uint)obj.Results[fld],
												stream
										);
								}
						}
						// Field Name= DiagnosticInfos, Type= DiagnosticInfo, IsSimpleType= False, IsEnumeratedType= False
						if (obj.DiagnosticInfos == null)
						{
								EncodeInt32(-1, stream);
						}
						else
						{
								EncodeInt32(obj.DiagnosticInfos.Length, stream);
								for (int fld = 0; fld < obj.DiagnosticInfos.Length; fld++)
								{
										EncodeDiagnosticInfo(obj.DiagnosticInfos[fld], stream);
								}
						}
				}
		}
}
