-- Loaded by OpenGLBase once its GL context is ready.
function init()
end

function draw()
end

function keyDown(key)
    MyCSPrint("keyDown " .. key)
end
