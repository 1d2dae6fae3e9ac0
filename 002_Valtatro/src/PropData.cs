/*
 * Holds the data for each prop placed in a layout, read field by field from the binary layout
 * stream. PropDataFactory maps the type code in front of each record to the class whose
 * Deserialize matches it. The power-up subclass reads the base fields first and then its type and
 * always-active flag. IsActiveInLayout ties a prop to the layout's probability groups.
 */
using System.IO;
using UnityEngine;

public class PowerUpPickupData : PropData
{
	public PowerUpProp.PowerUpType Type { get; private set; }
	public bool AlwaysActive { get; private set; }

	public override void Deserialize(BinaryReader reader, PropManager propManager)
	{
		base.Deserialize(reader, propManager);
		Type = (PowerUpProp.PowerUpType) reader.ReadInt32();
		AlwaysActive= reader.ReadBoolean();
	}
}

public class PropData
{
	public Prop Prop { get; private set; }
	public bool DrawShadow { get; private set; }
	public int TargetLightmapLayer { get; private set; }
	public int ProbabilityGroup { get; private set; }
	public float HillScale { get; private set; }
	public float HillAngleScale { get; private set; }
	public bool Hitable { get; private set; }
	public Vector3 Position { get; private set; }
	public Quaternion Rotation { get; private set; }
	public Vector3 Scale { get; private set; }

	public virtual bool IsActiveInLayout(LayoutData layoutData)
	{
		return layoutData.IsProbabilityGroupActive(ProbabilityGroup);
	}

	public virtual void Deserialize(BinaryReader reader, PropManager propManager)
	{		
		// Prop and lightmap data
		int index = reader.ReadInt32();
		// A negative index means no prop asset; any other value indexes PropManager's Props table.
		Prop = index < 0 ? null : propManager.Props[index];
		DrawShadow = reader.ReadBoolean();
		TargetLightmapLayer = reader.ReadInt32();
		// A negative group makes the prop always active, as IsProbabilityGroupActive shows.
		ProbabilityGroup = reader.ReadInt32();

		// Towers
		HillScale = reader.ReadSingle();
		HillAngleScale = reader.ReadSingle();
		Hitable = reader.ReadBoolean();

		// Position
		float x = reader.ReadSingle();
		float y = reader.ReadSingle();
		float z = reader.ReadSingle();
		Position = new Vector3(x, y, z);

		// Rotation
		float rw = reader.ReadSingle();
		float rx = reader.ReadSingle();
		float ry = reader.ReadSingle();
		float rz = reader.ReadSingle();
		// The stream stores w first, while Quaternion's constructor takes x, y, z, w, hence the
		// reordering.
		Rotation = new Quaternion(rx, ry, rz, rw);

		// Scale
		float sx = reader.ReadSingle();
		float sy = reader.ReadSingle();
		float sz = reader.ReadSingle();
		Scale = new Vector3(sx, sy, sz);
	}
}

public class PropDataFactory
{
	public static PropData CreatePropData(Prop.PropType type)
	{
		switch(type) {
		case Prop.PropType.Base: return new PropData(); 
		case Prop.PropType.PowerUpPickup: return new PowerUpPickupData();
		}
		// Only Base and PowerUpPickup have a case; any other type code returns null.
		return null;
	}
}
