/*
 * Paints onto a flat quad's texture from mouse or touch input by raycasting against the quad and
 * turning the hit's texture coordinate into pixel coordinates. Start builds the quad and its
 * material, copies the texture into the byte buffer m_PaintPixels, and sets up the default pencil
 * brush. Each Update stamps the current brush buffer m_BrushPixels into m_PaintPixels and bridges
 * fast moves with Bresenham lines. It then uploads the buffer to the texture at most once per
 * frame. The Use* methods swap the brush, particle effect and looping sound for a mode, and Paster
 * stamps at a world position only in paster mode.
 */
using UnityEngine;
using System.Collections;

public class AreaPaint : MonoBehaviour
{
	private DrawMode m_DrawMode = DrawMode.Pencil;
	/// <summary>
	/// Setting the same mode returns early with no side effects. Entering Paster stops the
	/// particles (emission zero) and the audio here, because MousePaint and TouchPaint return
	/// before their stop branches in that mode.
	/// </summary>
	public DrawMode _DrawMode {
		get	{ return m_DrawMode; }
		set {
			if(value == m_DrawMode) return;
			switch(value) {
			case DrawMode.Paster:
				if(m_ParticleGO) {
					if(m_ParticlePS.isPlaying) m_ParticlePS.Stop();
					m_ParticlePS.emissionRate = 0;
				}
				m_AudioSource.Stop ();
				break;
			}
			m_DrawMode = value;
		}
	}
	
	public LayerMask _LayerMask;
	public Texture2D _PaintTex;
	[SerializeField] private Color32 _PaintColor = new Color32(255, 0, 0, 255);
	
	/// <summary>
	/// Painting is blocked while paused or in paster mode.
	/// </summary>
	public bool _CanPaint {
		get	{
			if(m_IsPause || _DrawMode == DrawMode.Paster) return false;
			else return true;
		}
	}
	
	public bool _CanParticle = true;
	public bool _CanAudio = true;
	public int _BrushSize = 5; // Default
	/// <summary>
	/// Brush alpha times this value is the lerp factor toward the brush colour. Alpha 255 gives
	/// 1.02, which Mathf.Lerp clamps to 1, so the colour is replaced outright. Alpha 50 gives 0.2,
	/// moving a pixel 20% toward the brush colour per stamp.
	/// </summary>
	private float m_AlphaStrength = .004f; // No recommended changing	
	
	private int m_PaintTexWidth, m_PaintTexHeight;
	private int m_BrushWidth, m_BrushHeight;
	private int m_BrushWidthHalf, m_BrushHeightHalf;
	/// <summary>
	/// Both buffers hold four bytes per pixel in RGBA order, row by row starting at texture row y =
	/// 0. Byte index is (width * y + x) * 4.
	/// </summary>
	private byte[] m_PaintPixels, m_BrushPixels;
	
	private bool m_CanCustomColors = false;
	/// <summary>
	/// Used by scatter only while m_CanCustomColors is on, and it must then hold at least one
	/// colour.
	/// </summary>
	private Color32[] m_CustomColors;
	
	private byte[][] m_CustomBrushes;
	
	private Touch m_Touch;
	private RaycastHit m_Hit;
	private Vector2 m_UVPos;
	private Vector2 m_LastUVPos;
	/// <summary>
	/// Set when a ray misses the quad, so the next hit restarts the stroke instead of joining the
	/// two points with a line.
	/// </summary>
	private bool m_HitOutside = false;
	/// <summary>
	/// Dirty flag set by every stamp and cleared by UpdateTexture, so many stamps in one frame cost
	/// a single upload.
	/// </summary>
	private bool m_NeedUpdate;
	/// <summary>
	/// Shared by the spray and scatter brushes to throttle stamps by distance and time.
	/// </summary>
	private float m_LastDrawTime;
	private Vector2 m_LastDrawPos;
	
	private GameObject m_ParticleGO;
	private Transform m_ParticleTra;
	private ParticleSystem m_ParticlePS;
	/// <summary>
	/// The particle prefab's own emission rate, saved because emission is held at zero except while
	/// painting.
	/// </summary>
	private float m_ParticleStartRate;
	
	private bool m_IsPause = false;
	
	private GameObject m_AudioGO;
	private AudioSource m_AudioSource;
	private bool m_AutoPaster = true;
	
	/// <summary>
	/// UsePencil must run before the first Update because it creates the audio source and brush
	/// buffer that every painting path uses.
	/// </summary>
	private void Start()
	{
		CreatePaint();
		ReadPaintTex(_PaintTex);
		
		UsePencil();
	}
	
	private void Update()
	{		
		// A mouse held with no touches (a desktop or the editor) paints through MousePaint.
		if(Input.touchCount == 0 && Input.GetMouseButton(0)) MousePaint();
		else TouchPaint();
		
		// Runs after the input handlers so all of this frame's stamps are uploaded together.
		UpdateTexture();
	}
	
	/// <summary>
	/// LoadRawTextureData takes the bytes as the texture's raw data, so the texture format must
	/// match the four-byte RGBA layout of m_PaintPixels.
	/// </summary>
	private void UpdateTexture()
	{
		if(m_NeedUpdate)
		{
			m_NeedUpdate = false;
			
			_PaintTex.LoadRawTextureData(m_PaintPixels);
			_PaintTex.Apply(false);
		}
	}
	
	/// <summary>
	/// Runs only while the left button is held, so its held and press branches can both run on the
	/// press frame. The line step at the end then bridges any gap to the previous position.
	/// </summary>
	private void MousePaint()
	{
		if(_DrawMode == DrawMode.Paster || m_IsPause) return;
		
		// Normal Paint
		if(Input.GetMouseButton(0) )
		{
			if(!Physics.Raycast( Camera.main.ScreenPointToRay(Input.mousePosition), out m_Hit, Mathf.Infinity, _LayerMask)) {
				m_HitOutside = true;
				return;
			}
			// Keeps the previous frame's position so the line step below can bridge the gap.
			m_LastUVPos = m_UVPos;
			m_UVPos = m_Hit.textureCoord;
			m_UVPos.x *= m_PaintTexWidth;
			m_UVPos.y *= m_PaintTexHeight;
			
			// Coming back onto the quad starts fresh, so no line is drawn across the area where
			// the pointer was off the surface.
			if(m_HitOutside) {
				m_LastUVPos = m_UVPos;
				m_HitOutside = false;
			}
			
			if(_CanParticle && m_ParticleGO && _DrawMode != DrawMode.Paster) {
				m_ParticleTra.position = Camera.main.ScreenToWorldPoint( new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10) );
				if(!m_ParticlePS.isPlaying) m_ParticlePS.Play();
				// A coroutine is started every painting frame, so emission is re-randomised each
				// frame and the particles flicker.
				StartCoroutine( IE_ChangeParticleRate(m_ParticleStartRate) );
			}
			if(_CanAudio && !m_AudioSource.isPlaying && _DrawMode != DrawMode.Paster) m_AudioSource.Play();
			
			switch(_DrawMode) {
			case DrawMode.Pencil:
			case DrawMode.Brush:
				DrawBrush((int)m_UVPos.x, (int)m_UVPos.y );
				break;
			case DrawMode.Spray:
				DrawSprayBrush((int)m_UVPos.x, (int)m_UVPos.y );
				break;
			case DrawMode.Scatter:
				DrawScatterBrush((int)m_UVPos.x, (int)m_UVPos.y );
				break;
			}
		}
		if(Input.GetMouseButtonUp(0) )
		{
			if(m_ParticleGO) {
				if(m_ParticlePS.isPlaying) m_ParticlePS.Stop();
				m_ParticlePS.emissionRate = 0;
			}
			if(m_AudioSource.isPlaying) m_AudioSource.Stop();
		}
		// Mouse Down
		if(Input.GetMouseButtonDown(0) )
		{
			if(!Physics.Raycast( Camera.main.ScreenPointToRay(Input.mousePosition), out m_Hit, Mathf.Infinity, _LayerMask)) {
				return;
			}
			m_UVPos = m_Hit.textureCoord;
			m_UVPos.x *= m_PaintTexWidth;
			m_UVPos.y *= m_PaintTexHeight;		
			// On the press frame this discards the previous stroke's end point. Without it the
			// line step would connect the old stroke to the new one.
			m_LastUVPos = m_UVPos;

			switch(_DrawMode) {
			case DrawMode.Pencil:
			case DrawMode.Brush:
			case DrawMode.Spray:
			case DrawMode.Scatter:
				DrawBrush((int)m_UVPos.x, (int)m_UVPos.y );
				break;
			case DrawMode.Paster:
				if(m_AutoPaster) DrawBrush((int)m_UVPos.x, (int)m_UVPos.y );
				break;
			}
		}
		
		// Draw the rest area of the line
		if(Vector2.Distance(m_UVPos, m_LastUVPos) > _BrushSize)
		{
			// Only moves longer than _BrushSize are bridged. With size 5, a 12-pixel jump gets a
			// line, while a 4-pixel move is already covered by the stamp.
			switch(_DrawMode) {
			case DrawMode.Pencil:
			case DrawMode.Brush:
				DrawLine(m_LastUVPos, m_UVPos);
				break;
			case DrawMode.Spray:
				DrawSprayLine(m_LastUVPos, m_UVPos);
				break;
			case DrawMode.Scatter:
				DrawScatterLine(m_LastUVPos, m_UVPos);
				break;
			}
			
			// The line ends at the current point, so the next bridge starts from here.
			m_LastUVPos = m_UVPos;
		}
	}
	
	private void TouchPaint()
	{
		if(_DrawMode == DrawMode.Paster || m_IsPause) return;
		
		// This also runs every frame the mouse is not held, which is what stops particles and
		// audio after a mouse stroke ends.
		if(Input.touchCount == 0) {
			if(m_ParticleGO) {
				if(m_ParticlePS.isPlaying) m_ParticlePS.Stop();
				m_ParticlePS.emissionRate = 0;
			}
			if(m_AudioSource.isPlaying) m_AudioSource.Stop();
			return;
		}
		m_Touch = Input.GetTouch(0);
		// Only the first finger paints; other touches are ignored.
		if(m_Touch.fingerId != 0) return;
		
		// Normal Paint
		if(m_Touch.phase == TouchPhase.Moved)
		{
			if(!Physics.Raycast( Camera.main.ScreenPointToRay(m_Touch.position), out m_Hit, Mathf.Infinity, _LayerMask)) {
				m_HitOutside = true;
				return;
			}			
			// Same previous/current handling as MousePaint, driven by touch phases instead of
			// mouse button state.
			m_LastUVPos = m_UVPos;
			m_UVPos = m_Hit.textureCoord;
			m_UVPos.x *= m_PaintTexWidth;
			m_UVPos.y *= m_PaintTexHeight;

			if(m_HitOutside) {
				m_LastUVPos = m_UVPos;
				m_HitOutside = false;
			}
			
			if(_CanParticle && m_ParticleGO && _DrawMode != DrawMode.Paster) {
				m_ParticleTra.position = Camera.main.ScreenToWorldPoint( new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10) );
				if(!m_ParticlePS.isPlaying) m_ParticlePS.Play();
				StartCoroutine( IE_ChangeParticleRate(m_ParticleStartRate) );
			}
			if(_CanAudio && !m_AudioSource.isPlaying && _DrawMode != DrawMode.Paster) m_AudioSource.Play();
			
			switch(_DrawMode) {
			case DrawMode.Pencil:
			case DrawMode.Brush:
				DrawBrush((int)m_UVPos.x, (int)m_UVPos.y );
				break;
			case DrawMode.Spray:
				DrawSprayBrush((int)m_UVPos.x, (int)m_UVPos.y );
				break;
			case DrawMode.Scatter:
				DrawScatterBrush((int)m_UVPos.x, (int)m_UVPos.y );
				break;
			}
		}
		// Finish Touch
		if(m_Touch.phase == TouchPhase.Ended)
		{
			if( m_ParticleGO ) {
				if(m_ParticlePS.isPlaying) m_ParticlePS.Stop();
				m_ParticlePS.emissionRate = 0;
			}
			if( m_AudioSource.isPlaying ) m_AudioSource.Stop();
		}
		// Touch Began
		if(m_Touch.phase == TouchPhase.Began)
		{			
			if(!Physics.Raycast( Camera.main.ScreenPointToRay(m_Touch.position), out m_Hit, Mathf.Infinity, _LayerMask)) {
				return;
			}
			m_UVPos = m_Hit.textureCoord;
			m_UVPos.x *= m_PaintTexWidth;
			m_UVPos.y *= m_PaintTexHeight;		
			// Resets the stroke origin on a new touch so it is not joined to the last one.
			m_LastUVPos = m_UVPos;

			switch(_DrawMode) {
			case DrawMode.Pencil:
			case DrawMode.Brush:
			case DrawMode.Spray:
			case DrawMode.Scatter:
				DrawBrush((int)m_UVPos.x, (int)m_UVPos.y);
				break;
			case DrawMode.Paster:
				if(m_AutoPaster) DrawBrush((int)m_UVPos.x, (int)m_UVPos.y);
				break;
			}
		}
		
		// Draw the rest area of the line
		if(Vector2.Distance(m_UVPos, m_LastUVPos) > _BrushSize)
		{
			switch(_DrawMode) {
			case DrawMode.Pencil:
			case DrawMode.Brush:
				DrawLine(m_LastUVPos, m_UVPos);
				break;
			case DrawMode.Spray:
				DrawSprayLine(m_LastUVPos, m_UVPos);
				break;
			case DrawMode.Scatter:
				DrawScatterLine(m_LastUVPos, m_UVPos);
				break;
			}
			
			m_LastUVPos = m_UVPos;
		}
	}
	
	/// <summary>
	/// Centres the brush on (px, py) and blends each brush pixel's RGB into the paint buffer. Rows
	/// and columns that fall off the texture are skipped. The paint pixel's alpha is never changed.
	/// </summary>
	private void DrawBrush(int px, int py )
	{
		int start_x = px - m_BrushWidthHalf;
		int start_y = py - m_BrushHeightHalf;
		
		// Byte index of the brush's top-left corner. It can be negative or past the end when the
		// brush overhangs the texture; the row and column checks below stop those bytes being
		// touched.
		int pixelOffset = (m_PaintTexWidth * start_y + start_x) * 4;
		
		int row, minx, maxx;
		int pixelPos = 0;
		
		for(int y = 0; y < m_BrushHeight; y++)
		{
			row = (start_y + y);
			// Rows above or below the texture are skipped, but pixelOffset must still advance to the
			// next row so later rows stay aligned.
			if(row < 0 || row > m_PaintTexHeight - 1) {
				pixelOffset = (m_PaintTexWidth * (start_y + y + 1) + start_x) * 4;
				continue;
			}
			
			// Byte range of this texture row. With width 100, row 10 and start_x = -3, pixelOffset
			// starts at 3988 while minx is 4000, so the first 3 brush columns are skipped rather
			// than wrapping onto row 9.
			minx = row * m_PaintTexWidth * 4;
			maxx = (row + 1) * m_PaintTexWidth * 4;
			
			for(int b_x = 0; b_x < m_BrushWidth; b_x++) // X
			{
				pixelPos = (m_BrushWidth * y + b_x) * 4;
				
				// Transparent brush pixels are skipped. Paint pixels with zero alpha are never
				// painted, so transparent areas of the paint texture act as a mask.
				if( pixelOffset >= minx && pixelOffset < maxx && m_BrushPixels[pixelPos+3] > 0 && m_PaintPixels[pixelOffset+3] > 0)
				{
					// The byte cast truncates; for example, a lerp result of 127.9 is stored as
					// 127.
					m_PaintPixels[pixelOffset  ] = (byte)Mathf.Lerp(m_PaintPixels[pixelOffset  ], m_BrushPixels[pixelPos  ], m_BrushPixels[pixelPos+3]*m_AlphaStrength);
					m_PaintPixels[pixelOffset+1] = (byte)Mathf.Lerp(m_PaintPixels[pixelOffset+1], m_BrushPixels[pixelPos+1], m_BrushPixels[pixelPos+3]*m_AlphaStrength);
					m_PaintPixels[pixelOffset+2] = (byte)Mathf.Lerp(m_PaintPixels[pixelOffset+2], m_BrushPixels[pixelPos+2], m_BrushPixels[pixelPos+3]*m_AlphaStrength);
				}
				pixelOffset += 4;
			}
			// Recomputed from start_x so each row begins at the brush's left edge whatever the
			// inner loop did.
			pixelOffset = (m_PaintTexWidth * (start_y + y + 1) + start_x) * 4;
		}
		m_NeedUpdate = true;
	}
	
	/// <summary>
	/// Skips the stamp when it is within 50 pixels of the last spray stamp and less than 0.2
	/// seconds have passed. Spray therefore lays down spaced dots rather than a continuous stroke.
	/// </summary>
	private void DrawSprayBrush(int px, int py )
	{
		// Two Condition
		if(Vector2.Distance(m_LastDrawPos, new Vector2(px, py)) < 50 && (Time.time - m_LastDrawTime < .2f))
		{
			return;
		}
		
		// The int Random.Range excludes its maximum, so the jitter is -3 to 2 pixels on each axis.
		int start_x = px - m_BrushWidthHalf + Random.Range(-3,3);
		int start_y = py - m_BrushHeightHalf + Random.Range(-3,3);
		
		int pixelOffset = (m_PaintTexWidth * start_y + start_x) * 4;
		
		int row, minx, maxx;
		int pixelPos = 0;
		
		for(int y = 0; y < m_BrushHeight; y++)
		{
			row = (start_y + y);
			if(row < 0 || row > m_PaintTexHeight - 1) {
				pixelOffset = (m_PaintTexWidth * (start_y + y + 1) + start_x) * 4;
				continue;
			}
			
			minx = row * m_PaintTexWidth * 4;
			maxx = (row + 1) * m_PaintTexWidth * 4;
			
			for(int b_x = 0; b_x < m_BrushWidth; b_x++) // X
			{
				pixelPos = (m_BrushWidth * y + b_x) * 4;
				
				if( pixelOffset >= minx && pixelOffset < maxx && m_BrushPixels[pixelPos+3] > 0 && m_PaintPixels[pixelOffset+3] > 0)
				{
					m_PaintPixels[pixelOffset  ] = (byte)Mathf.Lerp(m_PaintPixels[pixelOffset  ], m_BrushPixels[pixelPos  ], m_BrushPixels[pixelPos+3]*m_AlphaStrength);
					m_PaintPixels[pixelOffset+1] = (byte)Mathf.Lerp(m_PaintPixels[pixelOffset+1], m_BrushPixels[pixelPos+1], m_BrushPixels[pixelPos+3]*m_AlphaStrength);
					m_PaintPixels[pixelOffset+2] = (byte)Mathf.Lerp(m_PaintPixels[pixelOffset+2], m_BrushPixels[pixelPos+2], m_BrushPixels[pixelPos+3]*m_AlphaStrength);
				}
				pixelOffset += 4;
			}
			pixelOffset = (m_PaintTexWidth * (start_y + y + 1) + start_x) * 4;
		}
		
		m_LastDrawTime = Time.time;
		m_LastDrawPos = new Vector2(px, py);
		m_NeedUpdate = true;
	}
	
	/// <summary>
	/// Works like the spray brush, but with a 20-pixel or 0.15-second gate, a jitter of -20 to 19
	/// pixels, and a varying colour per stamp.
	/// </summary>
	private void DrawScatterBrush(int px, int py )
	{
		// Two Condition
		if(Vector2.Distance(m_LastDrawPos, new Vector2(px, py)) < 20 && (Time.time - m_LastDrawTime < .15f))
		{
			return;
		}
		
		int start_x = px - m_BrushWidthHalf  + Random.Range(-20,20);
		int start_y = py - m_BrushHeightHalf + Random.Range(-20,20);
		
		int pixelOffset = (m_PaintTexWidth * start_y + start_x) * 4;
		
		int row, minx, maxx;
		int pixelPos = 0;
		
		float col;

		// With custom colours, the brush buffer is recoloured in place, so it keeps the last
		// chosen colour afterwards. Otherwise Random.Range(1,5) yields 1 to 4, giving a brightness
		// factor of 0.775, 0.85, 0.925 or 1.0 that darkens the brush RGB.
		if(m_CanCustomColors) {
			ApplyColorToBrush( m_CustomColors[Random.Range(0,m_CustomColors.Length)] );
			col = 1;
		}
		else col = .075f * Random.Range(1,5) + .7f;
		
		for(int b_y = 0; b_y < m_BrushHeight; b_y++)
		{
			row = (start_y + b_y);
			if(row < 0 || row > m_PaintTexHeight - 1) {
				pixelOffset = (m_PaintTexWidth * (start_y + b_y + 1) + start_x) * 4;
				continue;
			}
			
			minx = row * m_PaintTexWidth * 4;
			maxx = (row + 1) * m_PaintTexWidth * 4;
			
			for(int b_x = 0; b_x < m_BrushWidth; b_x++) // X
			{
				pixelPos = (m_BrushWidth * b_y + b_x) * 4;				
				if( pixelOffset >= minx && pixelOffset < maxx && m_BrushPixels[pixelPos+3] > 0 && m_PaintPixels[pixelOffset+3] > 0 )
				{
					m_PaintPixels[pixelOffset  ] = (byte)Mathf.Lerp(m_PaintPixels[pixelOffset  ], m_BrushPixels[pixelPos  ]*col, m_BrushPixels[pixelPos+3]*m_AlphaStrength);
					m_PaintPixels[pixelOffset+1] = (byte)Mathf.Lerp(m_PaintPixels[pixelOffset+1], m_BrushPixels[pixelPos+1]*col, m_BrushPixels[pixelPos+3]*m_AlphaStrength);
					m_PaintPixels[pixelOffset+2] = (byte)Mathf.Lerp(m_PaintPixels[pixelOffset+2], m_BrushPixels[pixelPos+2]*col, m_BrushPixels[pixelPos+3]*m_AlphaStrength);
				}
				pixelOffset += 4;
			}
			pixelOffset = (m_PaintTexWidth * (start_y + b_y + 1) + start_x) * 4;
		}
		
		m_LastDrawTime = Time.time;
		m_LastDrawPos = new Vector2(px, py);
		m_NeedUpdate = true;
	}
	
	/// <summary>
	/// Walks the Bresenham line from start to end and stamps the brush every (_BrushSize &gt;&gt;
	/// 1) + 1 steps. The start point is not restamped because count starts at zero.
	/// </summary>
	private void DrawLine(Vector2 start, Vector2 end)
	{
		int x0 = (int)start.x;
		int y0 = (int)start.y;
		int x1 = (int)end.x;
		int y1 = (int)end.y;
		
		int dx = Mathf.Abs( x1-x0 );
		int dy = Mathf.Abs( y1-y0 );
		int sx,sy;
		if(x0 < x1) sx = 1;
		else sx = -1;
		if(y0 < y1) sy = 1;
		else sy = -1;
		
		int err = dx-dy;
		bool isOver = true;
		
		// With _BrushSize 5, draws is 2 and a stamp lands on every third step. Diagonal steps
		// count as one step.
		int draws = (_BrushSize >> 1);
		int count = 0;
		while( isOver )
		{
			count++;
			if(count > draws) 
			{
				count = 0;
				DrawBrush(x0, y0 );
			}
			
			// The end point is tested before stepping, so the loop runs once more past it and then
			// exits. The end is stamped only if the count happens to land there.
			if(x0 == x1 && y0 == y1) isOver = false;
			int e2 = 2 * err;
			if(e2 > -dy){ err = err - dy; x0 = x0 + sx; }
			if(e2 < dx){ err = err + dx; y0 = y0 + sy; }
		}
	}
	
	/// <summary>
	/// Same walk, but each stamp goes through DrawSprayBrush's gate. Time.time does not advance
	/// within a frame, so stamps land mostly at points 50 or more pixels from the previous spray
	/// stamp.
	/// </summary>
	private void DrawSprayLine(Vector2 start, Vector2 end)
	{
		int x0 = (int)start.x;
		int y0 = (int)start.y;
		int x1 = (int)end.x;
		int y1 = (int)end.y;
		
		int dx = Mathf.Abs( x1-x0 );
		int dy = Mathf.Abs( y1-y0 );
		int sx,sy;
		if(x0 < x1) sx = 1;
		else sx = -1;
		if(y0 < y1) sy = 1;
		else sy = -1;
		
		int err = dx-dy;
		bool isOver = true;
		
		int draws = (_BrushSize >> 1);
		int count = 0;
		while( isOver )
		{
			count++;
			if(count > draws) 
			{
				count = 0;
				DrawSprayBrush(x0, y0 );
			}
			
			if(x0 == x1 && y0 == y1) isOver = false;
			int e2 = 2 * err;
			if(e2 > -dy){ err = err - dy; x0 = x0 + sx; }
			if(e2 < dx){ err = err + dx; y0 = y0 + sy; }
		}
	}
	
	/// <summary>
	/// Same walk using the scatter brush, which is gated at 20 pixels within a frame.
	/// </summary>
	private void DrawScatterLine(Vector2 start, Vector2 end)
	{
		int x0 = (int)start.x;
		int y0 = (int)start.y;
		int x1 = (int)end.x;
		int y1 = (int)end.y;
		
		int dx = Mathf.Abs( x1-x0 );
		int dy = Mathf.Abs( y1-y0 );
		int sx,sy;
		if(x0 < x1) sx = 1;
		else sx = -1;
		if(y0 < y1) sy = 1;
		else sy = -1;
		
		int err = dx-dy;
		bool isOver = true;
		
		int draws = (_BrushSize >> 1);
		int count = 0;
		while( isOver )
		{
			count++;
			if(count > draws) 
			{
				count = 0;
				DrawScatterBrush(x0, y0 );
			}
			
			if(x0 == x1 && y0 == y1) isOver = false;
			int e2 = 2 * err;
			if(e2 > -dy){ err = err - dy; x0 = x0 + sx; }
			if(e2 < dx){ err = err + dx; y0 = y0 + sy; }
		}
	}
	
	/// <summary>
	/// Sizes the buffer from _PaintTex and copies tex's pixels into it, so tex must have the same
	/// pixel count. When called from Start, tex is _PaintTex itself.
	/// </summary>
	private void ReadPaintTex(Texture2D tex)
	{
		m_PaintTexWidth  = _PaintTex.width;
		m_PaintTexHeight = _PaintTex.height;

		m_PaintPixels = new byte[m_PaintTexWidth*m_PaintTexHeight*4];
		
		// Also pushes the copied pixels to the GPU before the buffer is filled.
		_PaintTex.SetPixels32( tex.GetPixels32() );
		_PaintTex.Apply(false);
		
		int pixelOffset = 0;
		Color32 col;
		for(int y = 0; y < m_PaintTexHeight; y++)
		{
			for(int x = 0; x < m_PaintTexWidth; x++)
			{
				// GetPixel returns a float Color, which converts to Color32 bytes on assignment.
				// Row y = 0 fills the first bytes of the buffer.
				col = _PaintTex.GetPixel(x, y);
				
				m_PaintPixels[pixelOffset  ] = col.r;
                m_PaintPixels[pixelOffset+1] = col.g;
                m_PaintPixels[pixelOffset+2] = col.b;
                m_PaintPixels[pixelOffset+3] = col.a;
				
				pixelOffset += 4;
			}
		}
	}
		
	/// <summary>
	/// Loads a brush texture into m_BrushPixels with the same RGBA row layout as the paint buffer.
	/// </summary>
	private void ReadBrushTex(Texture2D tex)
	{
		m_BrushWidth  = tex.width;
		m_BrushHeight = tex.height;
		
	    m_BrushPixels = new byte[m_BrushWidth*m_BrushHeight*4];
		
		int pixelOffset = 0;
		Color col;
		for(int y = 0; y < m_BrushHeight; y++)
		{
			for(int x = 0; x < m_BrushWidth; x++)
			{
				col = tex.GetPixel(x, y);
				
				// Casting truncates, so 1.0 becomes 255 and 0.5 becomes 127.
				m_BrushPixels[pixelOffset  ] = (byte)(col.r*255);
                m_BrushPixels[pixelOffset+1] = (byte)(col.g*255);
                m_BrushPixels[pixelOffset+2] = (byte)(col.b*255);
                m_BrushPixels[pixelOffset+3] = (byte)(col.a*255);
				
				pixelOffset += 4;
			}
		}
		
		// Floor of half the size. A 33-pixel brush gets 16, so its column 16 lands on the cursor.
		m_BrushWidthHalf  = (int)(m_BrushWidth * .5f);
		m_BrushHeightHalf = (int)(m_BrushHeight* .5f);
	}
	
	/// <summary>
	/// Replaces only the RGB values, leaving alpha alone, so the brush keeps its shape and soft
	/// edges but takes the new colour.
	/// </summary>
	private void ApplyColorToBrush(Color32 color)
	{		
		int pixelOffset = 0;
		
		for(int y = 0; y < m_BrushHeight; y++)
		{
			for(int x = 0; x < m_BrushWidth; x++)
			{
				m_BrushPixels[pixelOffset  ] = color.r;
                m_BrushPixels[pixelOffset+1] = color.g;
                m_BrushPixels[pixelOffset+2] = color.b;
				
				pixelOffset += 4;
			}
		}
	}

	//--------------------------------------------------------------------------
	// Public Functions
	//--------------------------------------------------------------------------
	
	public void CreatePaint()
	{
		// Each call creates a new material and mesh and binds _PaintTex to the material.
		Material material = new Material(Shader.Find("Norvalia/Area Paint"));
		material.SetTexture("_PaintTex", _PaintTex);
		renderer.sharedMaterial = material;
		
		Mesh mesh = new Mesh();
		GetComponent<MeshFilter>().sharedMesh = mesh;
		mesh.name = "Mesh Filter";
		// Each texel is 0.01 world units, so a 512×256 texture becomes a 5.12×2.56 quad centred on
		// the object.
		float width  = (0.01f * _PaintTex.width)/2;
		float height = (0.01f * _PaintTex.height)/2;
		mesh.vertices = new Vector3[] { new Vector3(-width, -height, 0), new Vector3(-width,  height, 0), 
			new Vector3( width,  height, 0), new Vector3( width, -height, 0) };
		// The corners map to UV (0,0) to (1,1), so a hit's textureCoord times the texture size
		// gives pixel coordinates.
		mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };		
	    mesh.triangles = new int[] { 0 ,1, 2, 0, 2, 3 };	
	    mesh.RecalculateNormals();
	    mesh.tangents = new Vector4[] { new Vector4(1,0,0,-1), new Vector4(1,0,0,-1), new Vector4(1,0,0,-1), new Vector4(1,0,0,-1) };
		
		// Set Collider Mesh
		MeshCollider col = gameObject.GetComponent<MeshCollider>();
		// RaycastHit.textureCoord is only filled for MeshCollider hits, so the collider must share
		// this mesh.
		col.sharedMesh = mesh;
	}
	
	// Get Paint Texture 
	public Texture2D GetPaintTexture()
	{
		return _PaintTex;
	}
	
	// Set paint texture (This function just for same size )
	public void SetPaintTexture(Texture2D tex)
	{
		// Rebuilds the quad around the new texture, then reloads the paint buffer from it.
		_PaintTex = tex;
		CreatePaint();
		ReadPaintTex(tex);
	}
	
	// Set single color
	public void SetColor(Color32 color)
	{
		// Changes the brush colour but keeps the brush alpha shape.
		m_ParticlePS.startColor = color;
		_PaintColor = color;
		ApplyColorToBrush(_PaintColor);
	}		
	
	// Set main color and sub colors
	public void SetColor(Color32 mainColor, Color32[] subColors)
	{
		if(m_ParticlePS) m_ParticlePS.startColor = mainColor;
		_PaintColor = mainColor;
		
		// These colours are only used while m_CanCustomColors is on, which only the colour-array
		// UseScatter sets.
		m_CustomColors = subColors;
		ApplyColorToBrush(_PaintColor);
	}
	
	// Set particle
	public void SetParticle(GameObject particlePrefab=null)
	{
		// Replaces the current particle child. After DestroyImmediate, m_ParticleGO compares as
		// null, so painting skips particles if nothing new is created.
		DestroyImmediate(m_ParticleGO);
		
		if(particlePrefab != null) {
			m_ParticleGO = Instantiate(particlePrefab) as GameObject;
			m_ParticleGO.transform.parent = this.transform;
			m_ParticlePS = m_ParticleGO.GetComponent<ParticleSystem>();
			m_ParticleTra = m_ParticleGO.transform;
			m_ParticlePS.Stop();
		
			m_ParticlePS.startColor = _PaintColor;
			// The prefab's rate is saved and emission is then zeroed, so the effect emits only
			// while painting.
			m_ParticleStartRate = m_ParticlePS.emissionRate;
			m_ParticlePS.emissionRate = 0;
		}
		// Default Particle
		else {
			GameObject prefab = null;
			switch(_DrawMode) {
			case DrawMode.Pencil: prefab = Resources.Load("Area Paint/PencilParticle") as GameObject; break;
			case DrawMode.Brush: prefab = Resources.Load("Area Paint/BrushParticle") as GameObject; break;
			case DrawMode.Spray: prefab = Resources.Load("Area Paint/SprayParticle") as GameObject; break;
			case DrawMode.Scatter: prefab = Resources.Load("Area Paint/ScatterParticle") as GameObject; break;
			}
			// Calls itself once with the mode's default prefab. Paster has no default, so that
			// mode ends up with no particles.
			if(prefab) SetParticle( prefab );
		}
	}
	
	// Set Audio
	public void SetAudio(AudioClip audioClip=null)
	{
		// The audio child is created once and reused. Later calls only swap the clip.
		if(!m_AudioGO) {
			m_AudioGO = new GameObject("Audio");
			m_AudioGO.transform.parent = this.transform;
			m_AudioSource = m_AudioGO.AddComponent<AudioSource>();
			m_AudioSource.playOnAwake = false;
		}
		if(audioClip == null) {
			switch(_DrawMode) {
			case DrawMode.Pencil: audioClip = Resources.Load("Area Paint/pencil") as AudioClip; break;
			case DrawMode.Brush: audioClip = Resources.Load("Area Paint/brush") as AudioClip; break;
			case DrawMode.Spray:
			case DrawMode.Scatter: audioClip = Resources.Load("Area Paint/spray") as AudioClip; break;
			}
		}
		m_AudioSource.clip = audioClip;
		// Loops so the sound continues for the whole stroke until a release stops it.
		m_AudioSource.loop = true;
	}
	
	// Use Pencil
	public void UsePencil()
	{
		// Uses the serialized colour and _BrushSize.
		_DrawMode = DrawMode.Pencil;
		UsePencil( _PaintColor, _BrushSize );
	}
	
	public void UsePencil(int brushSize)
	{		
		_DrawMode = DrawMode.Pencil;
		UsePencil( _PaintColor, brushSize );
	}
	
	public void UsePencil(Color32 color, int brushSize, GameObject particlePrefab=null, AudioClip audioClip=null)
	{
		_DrawMode = DrawMode.Pencil;
		SetParticle( particlePrefab );
		SetAudio( audioClip );
		int pixelOffset = 0;
		
		// The brush is a square with a side of twice the radius, with its centre at (brushSize,
		// brushSize). This brushSize is not stored, so line spacing still follows _BrushSize.
		int size  = m_BrushWidth = m_BrushHeight = (brushSize<<1);
		m_BrushWidthHalf = m_BrushHeightHalf = brushSize;
		m_BrushPixels = new byte[size*size*4];
		
		for(int y = 0; y < size; y++) // Y
		{
			for(int x = 0; x < size; x++) // X
			{
				// With radius 5, pixel (5,2) has squared distance 9, which is less than 16, so it
				// gets the full colour alpha. Pixel (5,1) has 16, which falls in the ring below 25
				// and gets a soft edge. Pixels at 25 or more stay zero, which makes them
				// transparent.
				if( ((x - brushSize) * (x - brushSize)) + ((y - brushSize) * (y - brushSize)) < (brushSize - 1) * (brushSize - 1) )
				{
					pixelOffset = (size * y + x) * 4;
					m_BrushPixels[pixelOffset  ] = color.r;
					m_BrushPixels[pixelOffset+1] = color.g;
					m_BrushPixels[pixelOffset+2] = color.b;
					m_BrushPixels[pixelOffset+3] = color.a;
				}
				else if( ((x - brushSize) * (x - brushSize)) + ((y - brushSize) * (y - brushSize)) < brushSize * brushSize ) // To smooth circle effect
				{	
					pixelOffset = (size * y + x) * 4;
					m_BrushPixels[pixelOffset  ] = color.r;
					m_BrushPixels[pixelOffset+1] = color.g;
					m_BrushPixels[pixelOffset+2] = color.b;
					// The edge alpha of 50 gives a 0.2 lerp factor through m_AlphaStrength.
					m_BrushPixels[pixelOffset+3] = 50;
				}
			}
		}
	}
	
	// Use Brush
	public void UseBrush(Texture2D tex)
	{
		UseBrush(tex, _PaintColor);
	}
	
	public void UseBrush(Texture2D tex, Color32 color, GameObject particlePrefab=null, AudioClip audioClip=null)
	{
		// The mode must be set before SetParticle and SetAudio, because their default prefab and
		// clip are chosen from it.
		_DrawMode = DrawMode.Brush;
		SetParticle( particlePrefab );
		SetAudio( audioClip );
		ReadBrushTex(tex);
		ApplyColorToBrush(color);
	}
	
	// Use Spray Style
	public void UseSpray(Texture2D tex)
	{
		UseSpray(tex, _PaintColor);
	}
	
	public void UseSpray(Texture2D tex, Color32 color, GameObject particlePrefab=null, AudioClip audioClip=null)
	{
		_DrawMode = DrawMode.Spray;
		SetParticle( particlePrefab );
		SetAudio( audioClip );
		ReadBrushTex(tex);
		ApplyColorToBrush(color);
	}
	
	// Use Scatter
	public void UseScatter(Texture2D tex, GameObject particlePrefab=null, AudioClip audioClip=null)
	{
		_DrawMode = DrawMode.Scatter;
		SetParticle( particlePrefab );
		SetAudio( audioClip );
		// Without custom colours, scatter varies only the brightness of _PaintColor.
		m_CanCustomColors = false;
		ReadBrushTex(tex);
		ApplyColorToBrush(_PaintColor);
	}
	
	// Use Scatter
	public void UseScatter(Texture2D tex, Color32[] colors, GameObject particlePrefab=null, AudioClip audioClip=null)
	{
		_DrawMode = DrawMode.Scatter;
		SetParticle( particlePrefab );
		SetAudio( audioClip );
		// Each scatter stamp picks a random entry from colors.
		m_CanCustomColors = true;
		
		m_CustomColors = colors;
		ReadBrushTex(tex);
		ApplyColorToBrush(_PaintColor);
	}
	
	// Use Paster
	public void UsePaster(Texture2D tex, bool autoPaster = true)
	{
		// The setter silences particles and audio. The brush keeps the texture's own colours
		// because no recolouring is applied.
		_DrawMode = DrawMode.Paster;
		m_AutoPaster = autoPaster;
		ReadBrushTex(tex);
	}
	
	// Pause and resume
	public void Pause()
	{
		// Pausing blocks only mouse and touch painting. Pending uploads and Paster calls still go
		// through.
		m_IsPause = true;
	}
	
	public void Resume()
	{
		m_IsPause = false;
	}	
	
	public void Paster(Vector3 pos, float delay=0)
	{
		if(_DrawMode != DrawMode.Paster) return;
		
		// Projects the world point to the screen and raycasts back through it, so the point must
		// be visible from Camera.main. The quad must also be on _LayerMask.
		if(!Physics.Raycast( Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(pos)), out m_Hit, Mathf.Infinity, _LayerMask)) {
			return;
		}
		m_UVPos = m_Hit.textureCoord;
		m_UVPos.x *= m_PaintTexWidth;
		m_UVPos.y *= m_PaintTexHeight;		
		int x = (int)m_UVPos.x;
		int y = (int)m_UVPos.y;
		
		DrawBrush(x,y);
	}

	private IEnumerator IE_ChangeParticleRate(float rate)
	{
		// Sets the rate after this frame, scaled by a random factor from 0.1 to 1.1. A saved rate
		// of 20 gives between 2 and 22.
		yield return new WaitForEndOfFrame();
		m_ParticlePS.emissionRate = rate * (Random.value + .1f);
	}
}
