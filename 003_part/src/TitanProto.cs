/// <summary>
/// Maps ten message types onto the protocol buffer wire format, using one hand-written Write and
/// Read overload per type on a protobuf-net TypeModel. The model turns a runtime type into a key
/// from its position in knownTypes, and Serialize and Deserialize use that key to pick the matching
/// overload. Nested messages do not go back through the model: the overloads call each other
/// directly inside length-prefixed sub-items. A Client holds a Login, a LoginReply and a list of
/// Rpc, and each Rpc holds lists of six typed argument holders. Every Write ends by re-emitting the
/// extension data, and every Read stores fields it does not match, so unknown content survives a
/// read-then-write cycle.
/// </summary>
public sealed class TitanProto : ProtoBuf.Meta.TypeModel {
    private static void Write(rpc.Rpc obj, ProtoBuf.ProtoWriter writer) {
        // Only the exact type is accepted, and a subclass of Rpc makes ThrowUnexpectedSubtype
        // throw, because this writer knows only Rpc's own fields; every Write overload below opens
        // with the same check for its own type.
        if(((object)(object)obj).GetType() != (object)typeof(rpc.Rpc)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(rpc.Rpc), ((object)(object)obj).GetType());
        {
            // Field 1 is written unconditionally, so an index of zero still goes out as the tag
            // byte 0x08 followed by 0x00.
            uint value = (uint)obj.index;
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteUInt32(value, writer);
        }
        // uid is field 2, a length-delimited byte block that is left out entirely when null; an
        // empty array is still written as a tag plus a zero length.
        if(obj.uid!= null) {
            byte[] value = (byte[])obj.uid;
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
            ProtoBuf.ProtoWriter.WriteBytes(value, writer);
        }
        // Fields 11 to 16 each carry one of the six typed argument holders, and every list element
        // becomes its own field entry, so a list of three UInt32 holders produces three field-11
        // entries rather than one block.
        if(obj.uint32 != null)
        {
        System.Collections.Generic.List<rpc.Rpc.UInt32> list = obj.uint32;		
         
		    
		    	foreach(rpc.Rpc.UInt32 subItem in list) { 
		        
		           // The header for field 11 with wire type String is the single byte 0x5A ((11 <<
		           // 3) | 2), and the length that follows it comes from the
		           // StartSubItem/EndSubItem pair.
		           ProtoBuf.ProtoWriter.WriteFieldHeader(11, ProtoBuf.WireType.String, writer);
		           // StartSubItem and EndSubItem bracket the nested message so its byte length can
		           // be written as its prefix; the nested Write must run between them, and End
		           // must receive the token returned here.
		           ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoWriter.StartSubItem(subItem, writer);
        // Calls the UInt32-holder overload directly rather than going through the model, so no key
        // lookup happens for nested holders.
        Write(subItem, writer); 		    	
		           ProtoBuf.ProtoWriter.EndSubItem(subItemToken, writer);
		    	}
		    }
        if(obj.uint64 != null)
        {
        System.Collections.Generic.List<rpc.Rpc.UInt64> list = obj.uint64;		
         
		    
		    	foreach(rpc.Rpc.UInt64 subItem in list) { 
		        
		           ProtoBuf.ProtoWriter.WriteFieldHeader(12, ProtoBuf.WireType.String, writer);
		           ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoWriter.StartSubItem(subItem, writer);
        Write(subItem, writer); 		    	
		           ProtoBuf.ProtoWriter.EndSubItem(subItemToken, writer);
		    	}
		    }
        if(obj.@double != null)
        {
        System.Collections.Generic.List<rpc.Rpc.Double> list = obj.@double;		
         
		    
		    	foreach(rpc.Rpc.Double subItem in list) { 
		        
		           ProtoBuf.ProtoWriter.WriteFieldHeader(13, ProtoBuf.WireType.String, writer);
		           ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoWriter.StartSubItem(subItem, writer);
        Write(subItem, writer); 		    	
		           ProtoBuf.ProtoWriter.EndSubItem(subItemToken, writer);
		    	}
		    }
        if(obj.@string != null)
        {
        System.Collections.Generic.List<rpc.Rpc.String> list = obj.@string;		
         
		    
		    	foreach(rpc.Rpc.String subItem in list) { 
		        
		           ProtoBuf.ProtoWriter.WriteFieldHeader(14, ProtoBuf.WireType.String, writer);
		           ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoWriter.StartSubItem(subItem, writer);
        Write(subItem, writer); 		    	
		           ProtoBuf.ProtoWriter.EndSubItem(subItemToken, writer);
		    	}
		    }
        if(obj.sint32 != null)
        {
        System.Collections.Generic.List<rpc.Rpc.SInt32> list = obj.sint32;		
         
		    
		    	foreach(rpc.Rpc.SInt32 subItem in list) { 
		        
		           ProtoBuf.ProtoWriter.WriteFieldHeader(15, ProtoBuf.WireType.String, writer);
		           ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoWriter.StartSubItem(subItem, writer);
        Write(subItem, writer); 		    	
		           ProtoBuf.ProtoWriter.EndSubItem(subItemToken, writer);
		    	}
		    }
        if(obj.sint64 != null)
        {
        System.Collections.Generic.List<rpc.Rpc.SInt64> list = obj.sint64;		
         
		    
		    	foreach(rpc.Rpc.SInt64 subItem in list) { 
		        
		           ProtoBuf.ProtoWriter.WriteFieldHeader(16, ProtoBuf.WireType.String, writer);
		           ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoWriter.StartSubItem(subItem, writer);
        Write(subItem, writer); 		    	
		           ProtoBuf.ProtoWriter.EndSubItem(subItemToken, writer);
		    	}
		    }
        
        // Fields that Read stored as extension data are written after the known ones, so fields
        // this model does not define come back out of a read-then-write cycle.
        ProtoBuf.ProtoWriter.AppendExtensionData((ProtoBuf.IExtensible)@obj, writer);
    
    }

    /// <summary>
    /// Fills obj if one is passed, otherwise creates an Rpc when first needed; fields may arrive in
    /// any order, and a later entry for a scalar field overwrites the earlier value.
    /// </summary>
    private static rpc.Rpc Read(rpc.Rpc obj, ProtoBuf.ProtoReader reader) {

	    int num;
	    // ReadFieldHeader returns 0 at the end of the current message or sub-item, which ends the
	    // loop; every matched branch uses continue, so only unmatched field numbers reach the
	    // extension-data code at the bottom.
	    while ((num = reader.ReadFieldHeader()) > 0) {

	    
	        if(num==1){
	            // The instance is created on the first field and registered with the reader
	            // through NoteObject before any value is stored in it.
	            if(obj==null) { rpc.Rpc tmp=new rpc.Rpc(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	            
	                uint value = reader.ReadUInt32();
	                obj.index=value;
	        
        continue;
	        }
	    
	        if(num == 2) {
	            if(obj==null) { rpc.Rpc tmp=new rpc.Rpc(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	            // AppendBytes adds the new bytes to any existing uid, so two field-2 entries of 3
	            // and 2 bytes give a 5-byte uid instead of the second replacing the first.
	            byte[] bytes = ProtoBuf.ProtoReader.AppendBytes(obj.uid, reader);
	            if(bytes != null) obj.uid=bytes;
	            continue;
	        }
	    
	        if(num == 11) {
	           if(obj==null) { rpc.Rpc tmp=new rpc.Rpc(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	           // Starts from the existing holder list when there is one, and appends each decoded
	           // holder after the items already present.
	           System.Collections.Generic.List<rpc.Rpc.UInt32> list = obj.uint32; if(list==null) list = new System.Collections.Generic.List<rpc.Rpc.UInt32>();
	           // Remembers field 11 so the do/while can take a run of consecutive field-11 entries
	           // in one pass; TryReadFieldHeader advances only when the next header has that same
	           // number, and otherwise leaves it for the outer loop.
	           int field = reader.FieldNumber; do {
	           		var tok = ProtoBuf.ProtoReader.StartSubItem(reader);
	                { list.Add((rpc.Rpc.UInt32)Read((rpc.Rpc.UInt32) null, reader));}
	            // Each holder gets its own sub-item, so the holder's Read stops at that holder's
	            // length, and closing it restores the outer message's limit before the next header
	            // is checked.
	            ProtoBuf.ProtoReader.EndSubItem(tok, reader);	            } while (reader.TryReadFieldHeader(field));
	           continue;
	        }
	    
	        if(num == 12) {
	           if(obj==null) { rpc.Rpc tmp=new rpc.Rpc(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	           System.Collections.Generic.List<rpc.Rpc.UInt64> list = obj.uint64; if(list==null) list = new System.Collections.Generic.List<rpc.Rpc.UInt64>();
	           int field = reader.FieldNumber; do {
	           		var tok = ProtoBuf.ProtoReader.StartSubItem(reader);
	                { list.Add((rpc.Rpc.UInt64)Read((rpc.Rpc.UInt64) null, reader));}
	            ProtoBuf.ProtoReader.EndSubItem(tok, reader);	            } while (reader.TryReadFieldHeader(field));
	           continue;
	        }
	    
	        if(num == 13) {
	           if(obj==null) { rpc.Rpc tmp=new rpc.Rpc(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	           System.Collections.Generic.List<rpc.Rpc.Double> list = obj.@double; if(list==null) list = new System.Collections.Generic.List<rpc.Rpc.Double>();
	           int field = reader.FieldNumber; do {
	           		var tok = ProtoBuf.ProtoReader.StartSubItem(reader);
	                { list.Add((rpc.Rpc.Double)Read((rpc.Rpc.Double) null, reader));}
	            ProtoBuf.ProtoReader.EndSubItem(tok, reader);	            } while (reader.TryReadFieldHeader(field));
	           continue;
	        }
	    
	        if(num == 14) {
	           if(obj==null) { rpc.Rpc tmp=new rpc.Rpc(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	           System.Collections.Generic.List<rpc.Rpc.String> list = obj.@string; if(list==null) list = new System.Collections.Generic.List<rpc.Rpc.String>();
	           int field = reader.FieldNumber; do {
	           		var tok = ProtoBuf.ProtoReader.StartSubItem(reader);
	                { list.Add((rpc.Rpc.String)Read((rpc.Rpc.String) null, reader));}
	            ProtoBuf.ProtoReader.EndSubItem(tok, reader);	            } while (reader.TryReadFieldHeader(field));
	           continue;
	        }
	    
	        // Field 15 holds SInt32 holders; zigzag decoding happens inside their own Read, so
	        // this loop has the same shape as the unsigned ones.
	        if(num == 15) {
	           if(obj==null) { rpc.Rpc tmp=new rpc.Rpc(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	           System.Collections.Generic.List<rpc.Rpc.SInt32> list = obj.sint32; if(list==null) list = new System.Collections.Generic.List<rpc.Rpc.SInt32>();
	           int field = reader.FieldNumber; do {
	           		var tok = ProtoBuf.ProtoReader.StartSubItem(reader);
	                { list.Add((rpc.Rpc.SInt32)Read((rpc.Rpc.SInt32) null, reader));}
	            ProtoBuf.ProtoReader.EndSubItem(tok, reader);	            } while (reader.TryReadFieldHeader(field));
	           continue;
	        }
	    
	        if(num == 16) {
	           if(obj==null) { rpc.Rpc tmp=new rpc.Rpc(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	           System.Collections.Generic.List<rpc.Rpc.SInt64> list = obj.sint64; if(list==null) list = new System.Collections.Generic.List<rpc.Rpc.SInt64>();
	           int field = reader.FieldNumber; do {
	           		var tok = ProtoBuf.ProtoReader.StartSubItem(reader);
	                { list.Add((rpc.Rpc.SInt64)Read((rpc.Rpc.SInt64) null, reader));}
	            ProtoBuf.ProtoReader.EndSubItem(tok, reader);	            } while (reader.TryReadFieldHeader(field));
	           continue;
	        }
	    
	    // Reached only for field numbers no branch matched; the object is created first so that a
	    // message made only of unknown fields still yields an instance to hold them, and
	    // AppendExtensionData then stores the current field.
	    if(obj==null) { rpc.Rpc tmp=new rpc.Rpc(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    reader.AppendExtensionData(obj);
	    }

	    // An Rpc with no fields at all still returns a new instance, so this overload never
	    // returns null.
	    if(obj==null) { rpc.Rpc tmp=new rpc.Rpc(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    return obj;
	    
	}
    /// <summary>
    /// Serializes a Double holder, whose only known field is the repeated field 1, followed by its
    /// extension data.
    /// </summary>
    private static void Write(rpc.Rpc.Double obj, ProtoBuf.ProtoWriter writer) {
        if(((object)(object)obj).GetType() != (object)typeof(rpc.Rpc.Double)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(rpc.Rpc.Double), ((object)(object)obj).GetType());
        
        if(obj.args != null)
        {
        System.Collections.Generic.List<double> list = obj.args;		
         
		    
		    	foreach(double subItem in list) { 
		            // Each double is its own field-1 entry: the header byte 0x09 ((1 << 3) | 1)
		            // and then 8 little-endian IEEE 754 bytes, so the list [1.5, 2.0] takes 18
		            // bytes.
		            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Fixed64, writer);
		                    ProtoBuf.ProtoWriter.WriteDouble(subItem, writer);
		    	}
		    }
        
        ProtoBuf.ProtoWriter.AppendExtensionData((ProtoBuf.IExtensible)@obj, writer);
    
    }

    /// <summary>
    /// Accepts field 1 in both encodings a protocol buffer parser must handle: one header per
    /// value, or a packed block where all values share one length-prefixed header.
    /// </summary>
    private static rpc.Rpc.Double Read(rpc.Rpc.Double obj, ProtoBuf.ProtoReader reader) {

	    int num;
	    while ((num = reader.ReadFieldHeader()) > 0) {

	    
	        if(num == 1) {
	           if(obj==null) { rpc.Rpc.Double tmp=new rpc.Rpc.Double(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	           System.Collections.Generic.List<double> list = obj.args; if(list==null) list = new System.Collections.Generic.List<double>(); 
	           // Wire type String on a scalar field means packed; any other wire type is taken as
	           // single Fixed64 values, one per header in the do/while.
	           if(reader.WireType != ProtoBuf.WireType.String)
	           {
	           int field = reader.FieldNumber; do { list.Add(reader.ReadDouble()); } while (reader.TryReadFieldHeader(field));
	           }
	           else
	           {
	               // For a packed block such as header 0x0A, length 16, then two 8-byte values,
	               // the loop reads until HasSubValue reports the block used up, here after two
	               // doubles.
	               ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
	               while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Fixed64, reader)) { 
                     list.Add(reader.ReadDouble());
               }
               ProtoBuf.ProtoReader.EndSubItem(token, reader);
           }
           continue;
	        }
	    
	    if(obj==null) { rpc.Rpc.Double tmp=new rpc.Rpc.Double(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    reader.AppendExtensionData(obj);
	    }

	    if(obj==null) { rpc.Rpc.Double tmp=new rpc.Rpc.Double(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    return obj;
	    
	}
    /// <summary>
    /// Serializes an SInt32 holder, writing each int of args as its own field-1 entry.
    /// </summary>
    private static void Write(rpc.Rpc.SInt32 obj, ProtoBuf.ProtoWriter writer) {
        if(((object)(object)obj).GetType() != (object)typeof(rpc.Rpc.SInt32)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(rpc.Rpc.SInt32), ((object)(object)obj).GetType());
        
        if(obj.args != null)
        {
        System.Collections.Generic.List<int> list = obj.args;		
         
		    
		    	foreach(int subItem in list) { 
		            // SignedVariant selects zigzag encoding: -1 is written as 1, 1 as 2 and -64 as
		            // 127, so small negative numbers take one byte instead of the ten a plain
		            // negative varint needs.
		            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.SignedVariant, writer);
		                    ProtoBuf.ProtoWriter.WriteInt32(subItem, writer);
		    	}
		    }
        
        ProtoBuf.ProtoWriter.AppendExtensionData((ProtoBuf.IExtensible)@obj, writer);
    
    }

    private static rpc.Rpc.SInt32 Read(rpc.Rpc.SInt32 obj, ProtoBuf.ProtoReader reader) {

	    int num;
	    while ((num = reader.ReadFieldHeader()) > 0) {

	    
	        if(num == 1) {
	           if(obj==null) { rpc.Rpc.SInt32 tmp=new rpc.Rpc.SInt32(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	           System.Collections.Generic.List<int> list = obj.args; if(list==null) list = new System.Collections.Generic.List<int>(); 
	           if(reader.WireType != ProtoBuf.WireType.String)
	           {
	           // Hint must come before each ReadInt32 so the reader zigzag-decodes the varint;
	           // without it a value written as -1 (wire value 1) would read back as 1.
	           int field = reader.FieldNumber; do { reader.Hint(ProtoBuf.WireType.SignedVariant); list.Add(reader.ReadInt32()); } while (reader.TryReadFieldHeader(field));
	           }
	           else
	           {
	               ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
	               // Elements of a packed block get the same zigzag hint, so -1 packed as the
	               // single byte 0x01 reads back as -1, just as it does in the unpacked form.
	               while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.SignedVariant, reader)) { 
                     reader.Hint(ProtoBuf.WireType.SignedVariant);list.Add(reader.ReadInt32());
               }
               ProtoBuf.ProtoReader.EndSubItem(token, reader);
           }
           continue;
	        }
	    
	    if(obj==null) { rpc.Rpc.SInt32 tmp=new rpc.Rpc.SInt32(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    reader.AppendExtensionData(obj);
	    }

	    if(obj==null) { rpc.Rpc.SInt32 tmp=new rpc.Rpc.SInt32(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    return obj;
	    
	}
    /// <summary>
    /// Serializes an SInt64 holder the same way as SInt32, but with 64-bit values.
    /// </summary>
    private static void Write(rpc.Rpc.SInt64 obj, ProtoBuf.ProtoWriter writer) {
        if(((object)(object)obj).GetType() != (object)typeof(rpc.Rpc.SInt64)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(rpc.Rpc.SInt64), ((object)(object)obj).GetType());
        
        if(obj.args != null)
        {
        System.Collections.Generic.List<long> list = obj.args;		
         
		    
		    	foreach(long subItem in list) { 
		            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.SignedVariant, writer);
		                    // Zigzag over 64 bits works like the 32-bit form: -2 becomes 3 and 2
		                    // becomes 4.
		                    ProtoBuf.ProtoWriter.WriteInt64(subItem, writer);
		    	}
		    }
        
        ProtoBuf.ProtoWriter.AppendExtensionData((ProtoBuf.IExtensible)@obj, writer);
    
    }

    private static rpc.Rpc.SInt64 Read(rpc.Rpc.SInt64 obj, ProtoBuf.ProtoReader reader) {

	    int num;
	    while ((num = reader.ReadFieldHeader()) > 0) {

	    
	        if(num == 1) {
	           if(obj==null) { rpc.Rpc.SInt64 tmp=new rpc.Rpc.SInt64(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	           System.Collections.Generic.List<long> list = obj.args; if(list==null) list = new System.Collections.Generic.List<long>(); 
	           if(reader.WireType != ProtoBuf.WireType.String)
	           {
	           // The hint plays the same role as in the SInt32 reader; ReadInt64 without it would
	           // return the raw zigzag value.
	           int field = reader.FieldNumber; do { reader.Hint(ProtoBuf.WireType.SignedVariant); list.Add(reader.ReadInt64()); } while (reader.TryReadFieldHeader(field));
	           }
	           else
	           {
	               ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
	               while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.SignedVariant, reader)) { 
                     reader.Hint(ProtoBuf.WireType.SignedVariant);list.Add(reader.ReadInt64());
               }
               ProtoBuf.ProtoReader.EndSubItem(token, reader);
           }
           continue;
	        }
	    
	    if(obj==null) { rpc.Rpc.SInt64 tmp=new rpc.Rpc.SInt64(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    reader.AppendExtensionData(obj);
	    }

	    if(obj==null) { rpc.Rpc.SInt64 tmp=new rpc.Rpc.SInt64(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    return obj;
	    
	}
    /// <summary>
    /// Each byte[] of args goes out as its own length-delimited field-1 entry, written as given
    /// with no text encoding applied.
    /// </summary>
    private static void Write(rpc.Rpc.String obj, ProtoBuf.ProtoWriter writer) {
        if(((object)(object)obj).GetType() != (object)typeof(rpc.Rpc.String)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(rpc.Rpc.String), ((object)(object)obj).GetType());
        
        if(obj.args != null)
        {
        System.Collections.Generic.List<byte[]> list = obj.args;		
         
		    
		    	foreach(byte[] subItem in list) { 
		            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
		                    ProtoBuf.ProtoWriter.WriteBytes(subItem, writer);
		    	}
		    }
        
        ProtoBuf.ProtoWriter.AppendExtensionData((ProtoBuf.IExtensible)@obj, writer);
    
    }

    /// <summary>
    /// Reads a String holder whose only known field is the repeated length-delimited field 1.
    /// </summary>
    private static rpc.Rpc.String Read(rpc.Rpc.String obj, ProtoBuf.ProtoReader reader) {

	    int num;
	    while ((num = reader.ReadFieldHeader()) > 0) {

	    
	        if(num == 1) {
	           if(obj==null) { rpc.Rpc.String tmp=new rpc.Rpc.String(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	           System.Collections.Generic.List<byte[]> list = obj.args; if(list==null) list = new System.Collections.Generic.List<byte[]>();
	           // There is no packed branch here because length-delimited values cannot be packed;
	           // each entry is read with AppendBytes against null, so consecutive entries stay
	           // separate list items instead of being joined as uid is.
	           int field = reader.FieldNumber; do {
	                { list.Add( (byte[])ProtoBuf.ProtoReader.AppendBytes(null, reader) );} 
	            } while (reader.TryReadFieldHeader(field));
	           continue;
	        }
	    
	    if(obj==null) { rpc.Rpc.String tmp=new rpc.Rpc.String(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    reader.AppendExtensionData(obj);
	    }

	    if(obj==null) { rpc.Rpc.String tmp=new rpc.Rpc.String(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    return obj;
	    
	}
    /// <summary>
    /// Serializes a UInt32 holder, writing each uint of args as a plain varint without zigzag.
    /// </summary>
    private static void Write(rpc.Rpc.UInt32 obj, ProtoBuf.ProtoWriter writer) {
        if(((object)(object)obj).GetType() != (object)typeof(rpc.Rpc.UInt32)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(rpc.Rpc.UInt32), ((object)(object)obj).GetType());
        
        if(obj.args != null)
        {
        System.Collections.Generic.List<uint> list = obj.args;		
         
		    
		    	foreach(uint subItem in list) { 
		            // With its header, 300 is written as 0x08 0xAC 0x02: the low seven bits 0x2C
		            // with the continuation bit set, then 0x02.
		            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
		                    ProtoBuf.ProtoWriter.WriteUInt32(subItem, writer);
		    	}
		    }
        
        ProtoBuf.ProtoWriter.AppendExtensionData((ProtoBuf.IExtensible)@obj, writer);
    
    }

    /// <summary>
    /// Reads a UInt32 holder, accepting field 1 either unpacked or packed.
    /// </summary>
    private static rpc.Rpc.UInt32 Read(rpc.Rpc.UInt32 obj, ProtoBuf.ProtoReader reader) {

	    int num;
	    while ((num = reader.ReadFieldHeader()) > 0) {

	    
	        if(num == 1) {
	           if(obj==null) { rpc.Rpc.UInt32 tmp=new rpc.Rpc.UInt32(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	           System.Collections.Generic.List<uint> list = obj.args; if(list==null) list = new System.Collections.Generic.List<uint>(); 
	           if(reader.WireType != ProtoBuf.WireType.String)
	           {
	           // Unpacked run: for the wire bytes 08 03 08 AC 02, this loop adds 3 and then 300.
	           int field = reader.FieldNumber; do { list.Add(reader.ReadUInt32()); } while (reader.TryReadFieldHeader(field));
	           }
	           else
	           {
	               ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
	               // The packed form of the same values is 0A 03 03 AC 02: one header, a length of
	               // 3, then the two varints read back-to-back until the 3 bytes are used.
	               while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, reader)) { 
                     list.Add(reader.ReadUInt32());
               }
               ProtoBuf.ProtoReader.EndSubItem(token, reader);
           }
           continue;
	        }
	    
	    if(obj==null) { rpc.Rpc.UInt32 tmp=new rpc.Rpc.UInt32(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    reader.AppendExtensionData(obj);
	    }

	    if(obj==null) { rpc.Rpc.UInt32 tmp=new rpc.Rpc.UInt32(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    return obj;
	    
	}
    /// <summary>
    /// Serializes a UInt64 holder with the same layout as UInt32.
    /// </summary>
    private static void Write(rpc.Rpc.UInt64 obj, ProtoBuf.ProtoWriter writer) {
        if(((object)(object)obj).GetType() != (object)typeof(rpc.Rpc.UInt64)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(rpc.Rpc.UInt64), ((object)(object)obj).GetType());
        
        if(obj.args != null)
        {
        System.Collections.Generic.List<ulong> list = obj.args;		
         
		    
		    	foreach(ulong subItem in list) { 
		            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
		                    // Same encoding as UInt32 but over the full 64-bit range; values of
		                    // 2^63 or more take ten bytes.
		                    ProtoBuf.ProtoWriter.WriteUInt64(subItem, writer);
		    	}
		    }
        
        ProtoBuf.ProtoWriter.AppendExtensionData((ProtoBuf.IExtensible)@obj, writer);
    
    }

    private static rpc.Rpc.UInt64 Read(rpc.Rpc.UInt64 obj, ProtoBuf.ProtoReader reader) {

	    int num;
	    while ((num = reader.ReadFieldHeader()) > 0) {

	    
	        if(num == 1) {
	           if(obj==null) { rpc.Rpc.UInt64 tmp=new rpc.Rpc.UInt64(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	           System.Collections.Generic.List<ulong> list = obj.args; if(list==null) list = new System.Collections.Generic.List<ulong>(); 
	           // Mirrors the UInt32 reader's packed and unpacked branches, with 64-bit reads.
	           if(reader.WireType != ProtoBuf.WireType.String)
	           {
	           int field = reader.FieldNumber; do { list.Add(reader.ReadUInt64()); } while (reader.TryReadFieldHeader(field));
	           }
	           else
	           {
	               ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
	               while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, reader)) { 
                     list.Add(reader.ReadUInt64());
               }
               ProtoBuf.ProtoReader.EndSubItem(token, reader);
           }
           continue;
	        }
	    
	    if(obj==null) { rpc.Rpc.UInt64 tmp=new rpc.Rpc.UInt64(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    reader.AppendExtensionData(obj);
	    }

	    if(obj==null) { rpc.Rpc.UInt64 tmp=new rpc.Rpc.UInt64(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    return obj;
	    
	}
    /// <summary>
    /// Serializes a Client: cmd, then the optional login and login_reply, then every Rpc in
    /// rpc_pack, then extension data.
    /// </summary>
    private static void Write(titan.Client obj, ProtoBuf.ProtoWriter writer) {
        if(((object)(object)obj).GetType() != (object)typeof(titan.Client)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(titan.Client), ((object)(object)obj).GetType());
        
            // cmd is always written as field 1, even when zero.
            uint value = (uint)obj.cmd;
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteUInt32(value, writer);
        
        // login (field 11) and login_reply (field 12) are single nested messages, each written
        // only when set, and both may appear in the same Client.
        if(obj.login != null) {
            titan.Login subItem = (titan.Login)obj.login;
            ProtoBuf.ProtoWriter.WriteFieldHeader(11, ProtoBuf.WireType.String, writer);
            ProtoBuf.SubItemToken tok = ProtoBuf.ProtoWriter.StartSubItem(subItem, writer);
            Write(subItem, writer);
            ProtoBuf.ProtoWriter.EndSubItem(tok, writer);
        }
        if(obj.login_reply != null) {
            titan.LoginReply subItem = (titan.LoginReply)obj.login_reply;
            ProtoBuf.ProtoWriter.WriteFieldHeader(12, ProtoBuf.WireType.String, writer);
            ProtoBuf.SubItemToken tok = ProtoBuf.ProtoWriter.StartSubItem(subItem, writer);
            Write(subItem, writer);
            ProtoBuf.ProtoWriter.EndSubItem(tok, writer);
        }
        // The rpc_pack header is (31 << 3) | 2 = 250, which as a varint needs two bytes, FA 01.
        if(obj.rpc_pack != null)
        {
        System.Collections.Generic.List<rpc.Rpc> list = obj.rpc_pack;		
         
		    
		    	foreach(rpc.Rpc subItem in list) { 
		            ProtoBuf.ProtoWriter.WriteFieldHeader(31, ProtoBuf.WireType.String, writer);
		             ProtoBuf.SubItemToken subItemToken = ProtoBuf.ProtoWriter.StartSubItem(subItem, writer);
            Write(subItem, writer); 
		        ProtoBuf.ProtoWriter.EndSubItem(subItemToken, writer);
		    	}
		    }
        
        ProtoBuf.ProtoWriter.AppendExtensionData((ProtoBuf.IExtensible)@obj, writer);
    
    }

    /// <summary>
    /// Reads a Client; the nested reads below share this reader and are bounded by their sub-item
    /// lengths.
    /// </summary>
    private static titan.Client Read(titan.Client obj, ProtoBuf.ProtoReader reader) {

	    int num;
	    while ((num = reader.ReadFieldHeader()) > 0) {

	    
	        if(num==1){
	            if(obj==null) { titan.Client tmp=new titan.Client(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	            
	                uint value = reader.ReadUInt32();
	                obj.cmd=value;
	        
        continue;
	        }
	    
	        if(num == 11) {
	            if(obj==null) { titan.Client tmp=new titan.Client(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	            // Passes the current login into Read so that a second field-11 entry merges into
	            // the existing Login instead of replacing it; two entries carrying username and
	            // then password leave both set.
	            var prev = obj.login;
	            var tok = ProtoBuf.ProtoReader.StartSubItem(reader);
	            var item = Read(prev, reader); 
	            ProtoBuf.ProtoReader.EndSubItem(tok, reader);
	            titan.Login val = item;
	            // When prev was null, this assignment is what attaches the newly created Login to
	            // the Client.
	            if(val != null) obj.login=val;
	            continue;
	        }
	    
	        if(num == 12) {
	            if(obj==null) { titan.Client tmp=new titan.Client(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	            var prev = obj.login_reply;
	            var tok = ProtoBuf.ProtoReader.StartSubItem(reader);
	            var item = Read(prev, reader); 
	            ProtoBuf.ProtoReader.EndSubItem(tok, reader);
	            titan.LoginReply val = item;
	            if(val != null) obj.login_reply=val;
	            continue;
	        }
	    
	        // Each Rpc is read from null, so every field-31 entry becomes a separate Rpc rather
	        // than merging the way login does.
	        if(num == 31) {
	           if(obj==null) { titan.Client tmp=new titan.Client(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	           System.Collections.Generic.List<rpc.Rpc> list = obj.rpc_pack; if(list==null) list = new System.Collections.Generic.List<rpc.Rpc>();
	           int field = reader.FieldNumber; do {
	           		var tok = ProtoBuf.ProtoReader.StartSubItem(reader);
	                { list.Add((rpc.Rpc) Read((rpc.Rpc)null, reader));} 
	            ProtoBuf.ProtoReader.EndSubItem(tok, reader);	            } while (reader.TryReadFieldHeader(field));
	           continue;
	        }
	    
	    if(obj==null) { titan.Client tmp=new titan.Client(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    reader.AppendExtensionData(obj);
	    }

	    if(obj==null) { titan.Client tmp=new titan.Client(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    return obj;
	    
	}
    /// <summary>
    /// Serializes a Login: username and password when non-null, and json_data only when non-empty.
    /// </summary>
    private static void Write(titan.Login obj, ProtoBuf.ProtoWriter writer) {
        if(((object)(object)obj).GetType() != (object)typeof(titan.Login)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(titan.Login), ((object)(object)obj).GetType());
        
        // username is written whenever it is non-null, even if empty, unlike json_data below.
        if(obj.username!= null) {
            string value = (string)obj.username;
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
            ProtoBuf.ProtoWriter.WriteString(value, writer);
        }
        if(obj.password!= null) {
            byte[] value = (byte[])obj.password;
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
            ProtoBuf.ProtoWriter.WriteBytes(value, writer);
        }
        // An empty json_data is treated as absent and left off the wire, so a reader receiving the
        // message leaves its json_data untouched.
        if(obj.json_data != null && !((string)obj.json_data == "")) {
            string value = (string)obj.json_data;
            ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
            ProtoBuf.ProtoWriter.WriteString(value, writer);
        }
        
        ProtoBuf.ProtoWriter.AppendExtensionData((ProtoBuf.IExtensible)@obj, writer);
    
    }

    /// <summary>
    /// Reads a Login, filling obj or a new instance; a repeated string field keeps the last value.
    /// </summary>
    private static titan.Login Read(titan.Login obj, ProtoBuf.ProtoReader reader) {

	    int num;
	    while ((num = reader.ReadFieldHeader()) > 0) {

	    
	        if(num==1){
	            if(obj==null) { titan.Login tmp=new titan.Login(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	            
	                // ReadString decodes the length-prefixed bytes as UTF-8, as protocol buffer
	                // strings are defined.
	                string value = reader.ReadString();
	                if(value != null) obj.username=value;
	        
        continue;
	        }
	    
	        if(num == 2) {
	            if(obj==null) { titan.Login tmp=new titan.Login(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	            // As with uid, repeated field-2 entries are joined into one password rather than
	            // replaced.
	            byte[] bytes = ProtoBuf.ProtoReader.AppendBytes(obj.password, reader);
	            if(bytes != null) obj.password=bytes;
	            continue;
	        }
	    
	        if(num==3){
	            if(obj==null) { titan.Login tmp=new titan.Login(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	            
	                string value = reader.ReadString();
	                if(value != null) obj.json_data=value;
	        
        continue;
	        }
	    
	    if(obj==null) { titan.Login tmp=new titan.Login(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    reader.AppendExtensionData(obj);
	    }

	    if(obj==null) { titan.Login tmp=new titan.Login(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    return obj;
	    
	}
    /// <summary>
    /// Serializes a LoginReply: success always, and errno only when it is nonzero.
    /// </summary>
    private static void Write(titan.LoginReply obj, ProtoBuf.ProtoWriter writer) {
        if(((object)(object)obj).GetType() != (object)typeof(titan.LoginReply)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(titan.LoginReply), ((object)(object)obj).GetType());
        {
            // success is written even when false, going out as 08 00.
            bool value = obj.success;
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(value, writer);
        }
        // A zero errno is left off the wire, so the reader then keeps whatever errno its target
        // already had.
        if((uint)obj.errno != 0u) {
            uint value = (uint)obj.errno;
            ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteUInt32(value, writer);
        }
        
        ProtoBuf.ProtoWriter.AppendExtensionData((ProtoBuf.IExtensible)@obj, writer);
    
    }

    /// <summary>
    /// Reads a LoginReply; both known fields are plain varints, and a later entry overwrites an
    /// earlier one.
    /// </summary>
    private static titan.LoginReply Read(titan.LoginReply obj, ProtoBuf.ProtoReader reader) {

	    int num;
	    while ((num = reader.ReadFieldHeader()) > 0) {

	    
	        if(num==1){
	            if(obj==null) { titan.LoginReply tmp=new titan.LoginReply(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	            
	                bool value = reader.ReadBoolean();
	                obj.success=value;
	        
        continue;
	        }
	    
	        if(num==2){
	            if(obj==null) { titan.LoginReply tmp=new titan.LoginReply(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	            
	                uint value = reader.ReadUInt32();
	                obj.errno=value;
	        
        continue;
	        }
	    
	    if(obj==null) { titan.LoginReply tmp=new titan.LoginReply(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    reader.AppendExtensionData(obj);
	    }

	    if(obj==null) { titan.LoginReply tmp=new titan.LoginReply(); ProtoBuf.ProtoReader.NoteObject(tmp, reader); obj=tmp; }
	    return obj;
	    
	}

	/// <summary>
	/// The key is the type's position in knownTypes; IndexOf gives -1 for any type not in the
	/// array, including a subclass of a listed type, because the match is exact.
	/// </summary>
	protected override int GetKeyImpl(System.Type type) {    return ((System.Collections.IList)knownTypes).IndexOf(type);  }

	/// <summary>
	/// Each case number must equal the index of the same type in knownTypes, because GetKeyImpl
	/// produced the key; a key with no case writes nothing.
	/// </summary>
	protected override void Serialize(int key, object value, ProtoBuf.ProtoWriter dest) { switch(key) { 

case 0: Write((rpc.Rpc)value, dest); break; 
case 1: Write((rpc.Rpc.Double)value, dest); break; 
case 2: Write((rpc.Rpc.SInt32)value, dest); break; 
case 3: Write((rpc.Rpc.SInt64)value, dest); break; 
case 4: Write((rpc.Rpc.String)value, dest); break; 
case 5: Write((rpc.Rpc.UInt32)value, dest); break; 
case 6: Write((rpc.Rpc.UInt64)value, dest); break; 
case 7: Write((titan.Client)value, dest); break; 
case 8: Write((titan.Login)value, dest); break; 
case 9: Write((titan.LoginReply)value, dest); break; 
}  }

	    /// <summary>
	    /// Order matters: a type's position is its key in both switch statements, so inserting a
	    /// type means renumbering every later case in both.
	    /// </summary>
	    private static readonly System.Type[] knownTypes = new System.Type[] {
typeof(rpc.Rpc), 
typeof(rpc.Rpc.Double), 
typeof(rpc.Rpc.SInt32), 
typeof(rpc.Rpc.SInt64), 
typeof(rpc.Rpc.String), 
typeof(rpc.Rpc.UInt32), 
typeof(rpc.Rpc.UInt64), 
typeof(titan.Client), 
typeof(titan.Login), 
typeof(titan.LoginReply)   };
	/// <summary>
	/// value is the instance to merge into, or null to create one; a non-null value of a different
	/// type than the key names makes the cast throw InvalidCastException, and a key outside 0 to 9
	/// returns null.
	/// </summary>
	protected override object Deserialize(int key, object value, ProtoBuf.ProtoReader source)
	{ switch(key) { 
case 0: return Read((rpc.Rpc)value, source); 
case 1: return Read((rpc.Rpc.Double)value, source); 
case 2: return Read((rpc.Rpc.SInt32)value, source); 
case 3: return Read((rpc.Rpc.SInt64)value, source); 
case 4: return Read((rpc.Rpc.String)value, source); 
case 5: return Read((rpc.Rpc.UInt32)value, source); 
case 6: return Read((rpc.Rpc.UInt64)value, source); 
case 7: return Read((titan.Client)value, source); 
case 8: return Read((titan.Login)value, source); 
case 9: return Read((titan.LoginReply)value, source); 
 } return null; }
}
