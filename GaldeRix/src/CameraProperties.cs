/*
 * Holds the string properties read for one camera device and gives the type value equality, so two
 * separately built instances with the same values compare equal and hash alike. The watcher relies
 * on this when it checks its stored list with Contains and Except, which match entries through
 * these Equals and GetHashCode members rather than by reference.
 */
using System;

namespace ValbeLia.GaldeRix
{
	public class CameraProperties : IEquatable<CameraProperties>
	{
		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public string Caption { get; set; }
		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public string ClassGuid { get; set; }
		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public string ConfigManagerErrorCode { get; set; }
		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public string ConfigManagerUserConfig { get; set; }
		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public string CreationClassName { get; set; }
		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public string Description { get; set; }
		public string DeviceID { get; set; }
		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public string Manufacturer { get; set; }
		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public string Name { get; set; }
		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public string PNPDeviceID { get; set; }
		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public string Service { get; set; }
		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public string Status { get; set; }
		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public string SystemCreationClassName { get; set; }
		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public string SystemName { get; set; }

		/// <summary>
		/// Compares all fourteen properties with string ==, which is ordinal and case-sensitive,
		/// and two nulls count as equal, so two instances with every property null are equal.
		/// </summary>
		public bool Equals(CameraProperties other)
		{
			if (other is null)
			{
				return false;
			}

			// The reference check only saves time, since the property comparison below would give
			// the same answer.
			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return Caption == other.Caption && ClassGuid == other.ClassGuid &&
				   ConfigManagerErrorCode == other.ConfigManagerErrorCode &&
				   ConfigManagerUserConfig == other.ConfigManagerUserConfig &&
				   CreationClassName == other.CreationClassName && Description == other.Description &&
				   DeviceID == other.DeviceID && Manufacturer == other.Manufacturer && Name == other.Name &&
				   PNPDeviceID == other.PNPDeviceID && Service == other.Service && Status == other.Status &&
				   SystemCreationClassName == other.SystemCreationClassName && SystemName == other.SystemName;
		}

		public override bool Equals(object obj)
		{
			if (obj is null)
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// Requires the exact same runtime type, so an instance of a derived class never equals
			// a base-class instance, even with matching values.
			if (obj.GetType() != GetType())
			{
				return false;
			}

			return Equals((CameraProperties)obj);
		}

		/// <summary>
		/// Goes through static object.Equals, which gives true when both sides are null and false
		/// when exactly one is. Otherwise it calls the Equals override, so the operator never
		/// throws on null.
		/// </summary>
		public static bool operator ==(CameraProperties cameraProperties1, CameraProperties cameraProperties2)
		{
			return Equals(cameraProperties1, cameraProperties2);
		}

		public static bool operator !=(CameraProperties cameraProperties1, CameraProperties cameraProperties2)
		{
			return !Equals(cameraProperties1, cameraProperties2);
		}

		/// <summary>
		/// Combines the same fourteen properties that Equals compares, so equal instances always
		/// get equal hashes. Each step multiplies the running value by 397 and XORs in the next
		/// property's hash, with null adding 0, and unchecked lets the multiplication wrap on
		/// overflow. Because the properties are settable, changing one after the instance is stored
		/// in a hashed collection changes its hash.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = Caption != null ? Caption.GetHashCode() : 0;
				hashCode = (hashCode * 397) ^ (ClassGuid != null ? ClassGuid.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (ConfigManagerErrorCode != null ? ConfigManagerErrorCode.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (ConfigManagerUserConfig != null ? ConfigManagerUserConfig.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (CreationClassName != null ? CreationClassName.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (Description != null ? Description.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (DeviceID != null ? DeviceID.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (Manufacturer != null ? Manufacturer.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (PNPDeviceID != null ? PNPDeviceID.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (Service != null ? Service.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (Status != null ? Status.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (SystemCreationClassName != null ? SystemCreationClassName.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (SystemName != null ? SystemName.GetHashCode() : 0);
				return hashCode;
			}
		}
	}
}
