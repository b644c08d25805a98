/*
 * Lets coroutines take turns using named sections, where each section is a value of some enum
 * type. A coroutine yields the static lockSection, which waits until no other held section of the
 * same enum type has a positive count, then adds one to its own count; unlockSection takes one off
 * again. With arrowSameSection false, the lock also waits on its own section. Sections of
 * different enum types never block each other. State lives in a lazily created static instance
 * that keeps one table per enum type, and initialize drops all of it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TallaVio.AUSTIN.Development;
using TallaVio.AUSTIN.ExtensionMethod;

namespace TallaVio.AUSTIN.Utility
{
	public class cCriticalSectionManager
	{
		private Dictionary<Type, cCriticalSections> m_sections = new Dictionary<Type, cCriticalSections>();
		private static cCriticalSectionManager instance { get; set; }

		private static Dictionary<string, Enum> g_enumBuffer = new Dictionary<string, Enum>();


		/// <summary>
		/// Waits first and counts the lock only afterwards, so a section is marked held only once
		/// nothing it must wait on is still held.
		/// </summary>
		private IEnumerator lockSection( Type type, Enum section, bool arrowSameSection, string logBody )
		{
			if( !m_sections.ContainsKey( type ) ) {
				m_sections[type] = new cCriticalSections();
			}
			var wait = m_sections[type].Wait( section, arrowSameSection );
			if( wait != null ) {
				yield return wait;
			}

			m_sections[type].lockSection( section, logBody );
		}

		private void unlockSection( Type type, Enum section )
		{
            if (!m_sections.ContainsKey(type))
            {
                return;
            }
            m_sections[type].unlockSection(section);
		}
		

		/// <summary>
		/// Caches one boxed Enum object per type and value, keyed by the type's full name, a dot
		/// and the value name. Wait compares sections by reference, so every caller must get this
		/// same object back.
		/// </summary>
		private static Enum getEnumObject<ENUM>( Type type, ENUM section ) where ENUM : struct,IConvertible
		{
			string keyName = type + "." + section.ToString();
			if( g_enumBuffer.ContainsKey( keyName ) ) {
				return g_enumBuffer[keyName];
			}
			g_enumBuffer[keyName] = (Enum)System.Enum.Parse( type, section.ToString() );
			return g_enumBuffer[keyName];
		}
		

		/// <summary>
		/// Not an iterator, so the enum check throws at the call itself. The struct and
		/// IConvertible constraints still let non-enum types through.
		/// </summary>
		public static IEnumerator lockSection<ENUM>( ENUM section, bool arrowSameSection = true, string logBody = "" ) where ENUM : struct,IConvertible
		{
			Type type = typeof(ENUM);
			if( type.IsEnum == false ) {
				throw new System.ArgumentException( "ENUM must be an enumerated type" );
			}

			if( instance == null ) {
				instance = new cCriticalSectionManager();
			}
			return instance.lockSection( type, getEnumObject( type, section ), arrowSameSection, logBody );
		}

		/// <summary>
		/// Before any lock has been taken there is no instance, so this does nothing.
		/// </summary>
		public static void unlockSection<ENUM>( ENUM section ) where ENUM : struct,IConvertible
		{
			Type type = typeof(ENUM);
			if( type.IsEnum == false ) {
				throw new System.ArgumentException( "ENUM must be an enumerated type" );
			}

			if( instance == null ) {
				return;
			}
			instance.unlockSection( type, getEnumObject( type, section ) );
		}

		public new string ToString()
		{
			if( m_sections == null ) {
				return string.Empty;
			}
			return m_sections.ToStringDict(null);
		}

		public static string ToStringOut()
		{
			if( instance == null ) {
				return string.Empty;
			}
			return instance.ToString();
		}

		/// <summary>
		/// All counts are discarded, and the next lockSection builds a fresh instance.
		/// </summary>
		public static void initialize()
		{
			instance = null;
		}

		/// <summary>
		/// Holds the sections of a single enum type. Entries are created on the first lock and are
		/// never removed.
		/// </summary>
		class cCriticalSections
		{
			private Dictionary<Enum, cCriticalSection> m_CriticalSection = new Dictionary<Enum, cCriticalSection>();

			// Critical Section
			class cCriticalSection : CustomYieldInstruction
			{
				public cCriticalSection( Enum _section )
				{
					section = _section;
					lastLogBody = new Stack<string>();
				}

				public Enum section { get; private set; }
				/// <summary>
				/// Number of current holders. With arrowSameSection true, a section does not wait
				/// on itself, so several holders of the same section add up here.
				/// </summary>
				public int count { get; set; }
				public Stack<string> lastLogBody { get; set; }

				public override bool keepWaiting
				{
					get
					{
						return ( count > 0 );
					}
				}

				/// <summary>
				/// Lists messages from the newest down and skips empty ones. For example, count 2
				/// with "a" pushed and then "" gives "2[a],)".
				/// </summary>
				public override string ToString()
				{
					string logBody = string.Empty;

						if( lastLogBody.Count > 0 ) {
							string messages = string.Empty;
							foreach( var logMes in lastLogBody ) {
								if( logMes != string.Empty ) {
									messages += ( "[" + logMes + "]," );
								}
							}

							if( messages != string.Empty ) {
								logBody = string.Empty + count + messages + ")";
							}
							else {
								logBody = string.Empty + count;
							}
						}
						else {
							logBody = string.Empty + count;
						}

					return logBody;
				}
			}

			public void lockSection( Enum section, string lastLogBody )
			{
				if( m_CriticalSection.ContainsKey( section ) == false ) {
					m_CriticalSection[section] = new cCriticalSection( section );
				}
				m_CriticalSection[section].count += 1;
				m_CriticalSection[section].lastLogBody.Push( lastLogBody );
			}

			public void unlockSection( Enum section )
			{
				if( m_CriticalSection.ContainsKey( section ) == false ) {
					return;
				}
				// An extra unlock is clamped to zero below. The stack is popped only when it has
				// entries.
				m_CriticalSection[section].count -= 1;
				if( m_CriticalSection[section].lastLogBody.Count > 0 ) {
					m_CriticalSection[section].lastLogBody.Pop();
				}
				if( m_CriticalSection[section].count <= 0 ) {
					m_CriticalSection[section].count = 0;
				}
			}


			public IEnumerator Wait( Enum section, bool arrowSameSection )
			{
				// Sections are checked one after another, so a section already passed can be locked
				// again while a later one is waited on: the check starts over after every wait
				// until a whole pass finds nothing held.
				bool waited = true;
				while( waited ) {
					waited = false;
					// Copies the keys, because lockSection may add entries while this coroutine is
					// suspended. Enumerating the live dictionary would then throw.
					List<Enum> Keys = new List<Enum>();
					m_CriticalSection.Keys.ForEach( k => {
						Keys.Add( k );
					});

					foreach( Enum key in Keys ) {
						cCriticalSection critical = m_CriticalSection[key];
						if( critical != null ) {
							// The != on Enum references is a reference comparison, which works
							// because the values come from the getEnumObject cache.
							if( arrowSameSection == false || ( arrowSameSection && section != critical.section ) ) {
								if( critical.keepWaiting ) {
									waited = true;
									// Yields the section itself; Unity keeps the coroutine
									// suspended while its count is above zero.
									yield return critical;
								}
							}
						}
					}
				}
			}

			public override string ToString()
			{
				return m_CriticalSection.ToStringDict(null);
			}
		}
	}
}
